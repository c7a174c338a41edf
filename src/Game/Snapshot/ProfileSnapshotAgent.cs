/*
 * Profile snapshot agent. Applying settings posts a SnapshotSettingsChanged mail, and rendering
 * waits on the equipment renderers under the parent object before it runs the base rendering.
 */
using System.Collections;
using Game.Mail;
using UnityEngine;

namespace Game.Snapshot
{
	public class ProfileSnapshotAgent : SnapshotAgent<ProfileSnapshotSettings>
	{
		protected override void ApplySettings(ProfileSnapshotSettings settings)
		{
			MailMessenger.AddMessageToInbox(new SnapshotSettingsChanged(settings));
		}

		protected override void Rendering(ProfileSnapshotSettings settings, System.Action<Texture2D> onSuccess)
		{			
			StartCoroutine(WaitEquipmentRenderer(settings, onSuccess));
		}

		protected IEnumerator WaitEquipmentRenderer(ProfileSnapshotSettings settings,
			System.Action<Texture2D> onSuccess)
		{
			var renderers = gameObject.transform.parent.GetComponentsInChildren<EquipmentRenderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (!renderers[i].Complete)
					yield return new WaitForSeconds(1f);
			}
			base.Rendering(settings, onSuccess);
		}
	}
}
