/*
 * Adds context to crash reports through Crashlytics key-value pairs: build number, current screen,
 * loaded scene, the windows of created and shown dialogs, the time of the last resource release
 * request and, on a timer, whether the Photon message queue is running. Begin applies the quality
 * settings and listens for quality changes for the whole life of the service. ApplySettings calls
 * Enable or Disable when the CrashlyticsService setting flips. Enable then attaches the mail,
 * scene, memory and update-queue hooks that write the keys. The define keeps calls to the
 * Conditional helpers compiled in.
 */
#define CRASHLYTICS_ENABLED

using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Fabric.Crashlytics;
using Game.Common;
using Game.Diagnostics;
using Game.LOD;
using Game.Mail;
using GameUI;

namespace Game.Core
{
	public class CrashlyticsService : Service, IUpdatable, IMailSubscriber<PlayerGarageMessageUpdated>, IMailSubscriber<ScreenChangedMessage>, IMailSubscriber<DialogStateUpdatedMessage>, IMailSubscriber<QualityChangedMail>
	{
		private const string BuildNumberKey = "buildNumber";
		private const string ScreenKey = "screen";
		private const string SceneIndexKey = "sceneIndex";
		private const string SceneNameKey = "sceneName";
		private const string CreatedDialogsKey = "createdDialogs";
		private const string ShownDialogsKey = "shownDialogs";
		private const string ResourceReleaseRequestKey = "resourceReleaseRequest";
		private const string PhotonQueueKey = "photonQueue";

		private float _photonQueueUpdatePeriod;
		private float _nextPhotonQueueUpdateTime;

		/// <summary>
		/// Tracks whether Enable's hooks are attached; End and ApplySettings check it so hooks are
		/// not added or removed twice.
		/// </summary>
		private bool _enabled;
		/// <summary>
		/// Dialogs in the order they were created or shown, without duplicates; entries for which
		/// == null holds are pruned when the list is written.
		/// </summary>
		private readonly List<DialogBehaviour> _createdDialogs = new List<DialogBehaviour>();
		private readonly List<DialogBehaviour> _shownDialogs = new List<DialogBehaviour>();

		public CrashlyticsService()
		{
		}

		/// <summary>
		/// Calls to this method are dropped at compile time unless CRASHLYTICS_ENABLED is defined
		/// where they are made; the #define at the top of this file keeps them.
		/// </summary>
		[System.Diagnostics.Conditional("CRASHLYTICS_ENABLED")]
		private void SetKey(string key, string value)
		{
			Crashlytics.SetKeyValue(key, value);
		}

		[System.Diagnostics.Conditional("CRASHLYTICS_ENABLED")]
		private void SetUser(string id, string name)
		{
			Crashlytics.SetUserIdentifier(id);
			Crashlytics.SetUserName(name);
		}

		public override void Begin()
		{
			ApplySettings();
			MailMessenger.Subscribe<QualityChangedMail>(this);
			// The build number is written even while the other hooks are disabled.
			SetKey(BuildNumberKey, NativeUtils.GetBuildId());
		}

		public override void End()
		{
			if (_enabled)
			{
				Disable();
			}
			MailMessenger.Unsubscribe<QualityChangedMail>(this);
		}

		#region IUpdatable impl

		public Common.IUpdatable next { get; set; }
		public Common.IUpdatable prev { get; set; }

		public void DoUpdate()
		{
			// A throttled write: with a period of 5, a write at 12.3 s schedules the next one for
			// after 17.3 s. The next time starts at 0, so the first update writes at once.
			if (Time.realtimeSinceStartup > _nextPhotonQueueUpdateTime)
			{
				SetKey(PhotonQueueKey, PhotonNetwork.isMessageQueueRunning.ToString());
				_nextPhotonQueueUpdateTime = Time.realtimeSinceStartup + _photonQueueUpdatePeriod;
			}
		}
		#endregion

		#region IMailSubscriber impl

		public void MailReceived(PlayerGarageMessageUpdated message)
		{
			SetUser(Player.id, Player.name);
		}

		public void MailReceived(ScreenChangedMessage message)
		{
			SetKey(ScreenKey, message.NewScreen.name);
		}

		public void MailReceived(DialogStateUpdatedMessage message)
		{
			DialogBehaviour dialog = message.UpdatedDialog;
			switch (message.State)
			{
				case DialogStateUpdatedMessage.DialogState.CREATED:
					if (!_createdDialogs.Contains(dialog))
					{
						_createdDialogs.Add(dialog);
						UpdateDialogListInfo(CreatedDialogsKey, _createdDialogs);
					}
					break;
				case DialogStateUpdatedMessage.DialogState.SHOWN:
					if (!_shownDialogs.Contains(dialog))
					{
						_shownDialogs.Add(dialog);
						UpdateDialogListInfo(ShownDialogsKey, _shownDialogs);
					}
					break;
				case DialogStateUpdatedMessage.DialogState.DESTROYED:
					// A destroyed dialog leaves both lists, and each key is rewritten only if its
					// list held the dialog.
					if (_createdDialogs.Contains(dialog))
					{
						_createdDialogs.Remove(dialog);
						UpdateDialogListInfo(CreatedDialogsKey, _createdDialogs);
					}
					if (_shownDialogs.Contains(dialog))
					{
						_shownDialogs.Remove(dialog);
						UpdateDialogListInfo(ShownDialogsKey, _shownDialogs);
					}
					break;
			}
		}

		public void MailReceived(QualityChangedMail message)
		{
			if (message.props is CrashlyticsServiceProperties)
			{
				ApplySettings();
			}
		}
		#endregion

		private void ApplySettings()
		{
			var props = ApplicationContext.QualityService.GetQualityProperties<CrashlyticsServiceProperties>();
			// Enable or Disable runs only on a change, so repeated quality mail does not subscribe
			// twice.
			if (_enabled != props.CrashlyticsService)
			{
				if (props.CrashlyticsService)
				{
					Enable();
				}
				else
				{
					Disable();
				}
			}

			// The period is refreshed even without a state change, but the time already scheduled
			// is kept, so a new period applies only after the next write.
			_photonQueueUpdatePeriod = props.PhotonQueueUpdatePeriod;
		}

		private void Enable()
		{
			MailMessenger.Subscribe<PlayerGarageMessageUpdated>(this);
			MailMessenger.Subscribe<ScreenChangedMessage>(this);
			MailMessenger.Subscribe<DialogStateUpdatedMessage>(this);
			SceneManager.sceneLoaded += OnSceneLoaded;
			ApplicationContext.MemoryUseTracker.OnResourceReleaseRequestEvent += OnResourceReleaseRequest;
			UpdateQueue.AddToUpdateQueue(this);
			_enabled = true;
		}

		private void Disable()
		{
			MailMessenger.Unsubscribe<PlayerGarageMessageUpdated>(this);
			MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
			MailMessenger.Unsubscribe<DialogStateUpdatedMessage>(this);
			SceneManager.sceneLoaded -= OnSceneLoaded;
			ApplicationContext.MemoryUseTracker.OnResourceReleaseRequestEvent -= OnResourceReleaseRequest;
			UpdateQueue.RemoveFromUpdateQueue(this);
			_enabled = false;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			SetKey(SceneIndexKey, scene.buildIndex.ToString());
			SetKey(SceneNameKey, scene.name);
		}

		private void UpdateDialogListInfo(string key, List<DialogBehaviour> dialogBehaviours)
		{
			// For windows A, B and C the value is "A;B;C"; an empty list writes an empty string,
			// which clears a stale list.
			dialogBehaviours.RemoveAll(obj => obj == null);
			if (dialogBehaviours.Count == 0)
			{
				SetKey(key, string.Empty);
				return;
			}

			var info = new StringBuilder(dialogBehaviours[0].ParentWindow.name);
			for (int i = 1; i < dialogBehaviours.Count; i++)
			{
				info.AppendFormat(";{0}", dialogBehaviours[i].ParentWindow.name);
			}

			SetKey(key, info.ToString());
		}

		private void OnResourceReleaseRequest()
		{
			// UTC with the invariant culture keeps the format independent of the device's time
			// zone and locale.
			SetKey(ResourceReleaseRequestKey, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
		}
	}
}
