/*
 * Post-combat snapshot agent. Applying settings posts a SnapshotSettingsChanged mail with them,
 * and rendering defers the base rendering to the end of the frame through the coroutine runner.
 */
using Game.Core;
using Game.Mail;
using UnityEngine;

namespace Game.Snapshot
{
	public class BattleScoreSnapshotAgent : SnapshotAgent<PostCombatSnapshotSettings>
	{
		protected override void ApplySettings(PostCombatSnapshotSettings settings)
		{
			MailMessenger.AddMessageToInbox(new SnapshotSettingsChanged(settings));
		}

		protected override void Rendering(PostCombatSnapshotSettings settings, System.Action<Texture2D> onSuccess)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() => { base.Rendering(settings, onSuccess); });
		}
	}
}
