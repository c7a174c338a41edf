/*
 * Festival roll snapshot agent. Applying settings posts a SnapshotSettingsChanged mail with them,
 * and rendering defers the base rendering to the end of the frame through the coroutine runner.
 */
using Game.Core;
using Game.Mail;
using UnityEngine;

namespace Game.Snapshot
{
	public class FestivalRollSnapshotAgent : SnapshotAgent<FestivalRollSnapshotSettings>
	{
		protected override void ApplySettings(FestivalRollSnapshotSettings settings)
		{
			MailMessenger.AddMessageToInbox(new SnapshotSettingsChanged(settings));
		}

		protected override void Rendering(FestivalRollSnapshotSettings settings, System.Action<Texture2D> onSuccess)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() => { base.Rendering(settings, onSuccess); });
		}
	}
}
