/*
 * Shows localized notification messages when the current player's mech suffers a critical hit, and
 * when a mech is destroyed while the spawn panel is active. It follows PlayerActor changes, and
 * moves its handler from the old actor's CritDamageController to the new one. Each crit is
 * filtered by the per-type inspector toggles and turned into a stage-specific localization key
 * before it reaches the notification panel. The subscriptions made in Start are undone in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using Game.Mail;
using Game.Damage;
using Game.Actor;
using Game.Common;
using Game.Localization;

[Serializable]
public class CriticalNotificationController : UnityEngine.MonoBehaviour, IMailSubscriber<GameUI.MechWasDestroyedWhileSpawnPanelActive>
{
	[UnityEngine.SerializeField]
	private NotificationPanel _notificationPanel;

	[UnityEngine.SerializeField]
	private bool _showWeaponMessages;
	[UnityEngine.SerializeField]
	private bool _showMotionMessages;
	[UnityEngine.SerializeField]
	private bool _showTowerMessages;
	[UnityEngine.SerializeField]
	private bool _showJumpMessages;
	[UnityEngine.SerializeField]
	private bool _showTargetingMessages;

	/// <summary>
	/// Base localization key per crit type. Types missing from this map yield no key, so they
	/// produce no message.
	/// </summary>
	private readonly Dictionary<CritType, string> _critKeys = new Dictionary<CritType, string>() {
			{ CritType.WEAPON, WeaponCritKey },
			{ CritType.MOTION, MotionCritKey },
			{ CritType.TOWER, TowerCritKey },
			{ CritType.JUMPING, JumpCritKey },
			{ CritType.TARGETING, TargetingCritKey }
		};

	private CritDamageController _critController;
	private Dictionary<CritType, bool> _critUse;

	private const string WeaponCritKey = "combat/crit_event_weapon";
	private const string MotionCritKey = "combat/crit_event_motion";
	private const string TowerCritKey = "combat/crit_event_tower";
	private const string JumpCritKey = "combat/crit_event_jump";
	private const string TargetingCritKey = "combat/crit_event_targeting";
	private const string RobotDestroyedKey = "combat/spawn/notification/robot_destroyed";

	private void Start () {
		Game.Actor.PlayerActor.InstanceChangedEvent += OnPlayerInstanceChangedEvent;
		// Called once by hand so a player that already exists before Start is hooked up without
		// waiting for the next change event.
		OnPlayerInstanceChangedEvent(PlayerActor.instance);

		// Built here rather than in a field initializer, because C# field initializers cannot read
		// the instance's serialized toggles.
		_critUse = new Dictionary<CritType, bool>() {
			{ CritType.WEAPON, _showWeaponMessages },
			{ CritType.MOTION, _showMotionMessages },
			{ CritType.TOWER, _showTowerMessages },
			{ CritType.JUMPING, _showJumpMessages },
			{ CritType.TARGETING, _showTargetingMessages }
		};
		Game.Mail.MailMessenger.Subscribe<GameUI.MechWasDestroyedWhileSpawnPanelActive>(this);
	}

	private void OnDestroy () {
		UnsubsribeFromCritEvent();
		PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChangedEvent;
		Game.Mail.MailMessenger.Unsubscribe<GameUI.MechWasDestroyedWhileSpawnPanelActive>(this);
	}

	private void OnPlayerInstanceChangedEvent(IActor actor)
	{
		// The previous controller is detached first so OnCritHandler is never attached to two
		// actors, or twice to the same one.
		UnsubsribeFromCritEvent();

		if (actor != null) {
				SubscribeToCritEvents(actor);
			}
	}

	private void SubscribeToCritEvents(IActor actor)
	{
		_critController = actor.FindIface<CritDamageController>();
	
		if (_critController != null) {
			_critController.CritEventExecutedEvent += OnCritHandler;
		}
	}

	private void UnsubsribeFromCritEvent()
	{
		if (_critController != null) {
			_critController.CritEventExecutedEvent -= OnCritHandler;
		}
	}

	/// <summary>
	/// index selects the fired event in the controller's critEvents list. A message is shown only
	/// when the type's toggle is on and a key exists.
	/// </summary>
	private void OnCritHandler(IDamageController damageController, int index, int actorNr)
	{
		const bool extensionToggle = true; //on (true) and off (false) message stages

		ICritEvent critEvent = _critController.critEvents[index];
		int critStage = critEvent.currentStage;
		// A type with no entry in _critUse counts as disabled.
		bool critUseByType = _critUse.ContainsKey(critEvent.type) && _critUse[critEvent.type] == extensionToggle;
		string critKey = GetCritKey(critEvent.type, critStage);

		if (critKey != null && critUseByType) {
			_notificationPanel.Show(Game.Localization.Localization.GetText(critKey, true));
		}
	}

	/// <summary>
	/// Stage 0 uses the base key, and later stages get a one-based suffix. For example, WEAPON at
	/// stage 1 gives "combat/crit_event_weapon_2".
	/// </summary>
	private string GetCritKey(CritType critType, int stage)
	{
		if (!_critKeys.ContainsKey(critType)) {
			return null;
		}

		string key = _critKeys[critType];
		if (stage > 0) {
			key = String.Format("{0}_{1}", key, stage + 1);
		}

		return key;
	}

	/// <summary>
	/// Mail sent for a mech destroyed while the spawn panel is open shows the fixed robot-destroyed
	/// message.
	/// </summary>
	public void MailReceived(GameUI.MechWasDestroyedWhileSpawnPanelActive message) {
		_notificationPanel.Show(Game.Localization.Localization.GetText(RobotDestroyedKey, true));
	}
}
