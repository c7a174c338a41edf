/*
 * Mirrors match and player state into Crashlytics custom keys, so a crash report shows what was
 * happening at the moment of the crash. Quality settings decide whether tracking is on, how often
 * the periodic keys refresh, and which keys are batched. Enable subscribes to mail, match and
 * player-actor events, and Disable undoes them. Each event funnels through SetKeyValue, which
 * either writes to Crashlytics at once or stores the value in a buffer that DoUpdate flushes on a
 * timer. DoUpdate also refreshes ping stats, match time and player position at their own
 * intervals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Game.Core;
using Game.Mail;
using Game.Actor;
using Game.Abilities;
using Game.Damage;
using Game.Match;
using Game.Weapon;
using Game.Common;
using Game.Equipment;
using Game.LOD;
using Game.Team;
using Game.AnimActor;
using UnityEngine;
using Fabric.Crashlytics;

/// <summary>
/// Пишет логи для отловли кризов в Fabric.
/// </summary>
public class MatchCrashlyticsService : Service, IUpdatable ,
	IMailSubscriber<MatchStateChangedMailMessage>,
	IMailSubscriber<MatchGarageLoadedMessage>,
	IMailSubscriber<QualityChangedMail>
{
	/// <summary>
	/// Each key is its own bit, so settings can mark any set of them for buffering; the enum name
	/// text is also used as the Crashlytics key name.
	/// </summary>
	[Flags]
	public enum MatchCrashlyticsKeys
	{
		MatchType					= 1 << 0,
		MatchState					= 1 << 1,
		ConnectionState				= 1 << 2,
		Location					= 1 << 3,
		GarageMechs					= 1 << 4,
		SpawnedMechsCount			= 1 << 5,
		NetworkMatchStats			= 1 << 6,
		MatchTime					= 1 << 7,
		PlayerPosition				= 1 << 8,
		PlayerMoving				= 1 << 9,
		PlayerHP					= 1 << 10,
		Ability						= 1 << 11,
		WeaponShooting				= 1 << 12,
		WeaponReloading				= 1 << 13,
		HasTarget					= 1 << 14,
		MechInfo					= 1 << 15
	}

	/// <summary>
	/// Refresh intervals in seconds, copied from quality settings by ApplySettings.
	/// </summary>
	private float _matchStatsUpdatePeriod;
	private float _matchTimeUpdatePeriod;
	private float _actorPositionUpdatePeriod;
	private float _readFromBufferPeriod;

	/// <summary>
	/// Keys whose bits are set here go to _buffer instead of straight to Crashlytics.
	/// </summary>
	private MatchCrashlyticsKeys _bufferedKeys;

	/// <summary>
	/// Real-time thresholds; they start at zero, so the first DoUpdate after enabling writes each
	/// periodic key at once.
	/// </summary>
	private float _nextMatchStatsUpdateTime;
	private float _nextMatchTimeUpdateTime;
	private float _nextActorPositionUpdateTime;
	private float _nextReadFromBufferTime;

	/// <summary>
	/// Used with the match's available-mech count to derive the number of mechs spawned so far.
	/// </summary>
	private int _resurrectedMechsCount;
	private int _garageMechsCount;

	private NetworkMatch _networkMatch;
	/// <summary>
	/// Set by the match start-time event; before that, MatchTime is not written because there is no
	/// start time to measure from.
	/// </summary>
	private bool _matchStartTimeSet;

	private IActor _player;
	private DamageController _damageController;
	private NetworkAbility _ability;
	private TargetController _targetController;
	private AnimMotion _animMotion;

	/// <summary>
	/// Weapons currently subscribed, kept so their events can be detached when the player actor
	/// changes.
	/// </summary>
	private readonly List<ShootingWeapon> _subscribedWeapons = new List<ShootingWeapon>();
	/// <summary>
	/// Bit masks with one bit per equipment slot index: a bit is set while that slot's weapon is
	/// shooting or reloading.
	/// </summary>
	private int _shootingState;
	private int _reloadingState;

	private bool _enabled;

	/// <summary>
	/// Caches enum-to-string conversion, and doubles as the list of every key written, which End
	/// clears.
	/// </summary>
	private readonly Dictionary<MatchCrashlyticsKeys, string> _keyNamesCache = new Dictionary<MatchCrashlyticsKeys, string>();
	/// <summary>
	/// Latest pending value per key name; a newer write to the same key replaces the older one
	/// before the flush.
	/// </summary>
	private readonly Dictionary<string, string> _buffer = new Dictionary<string, string>();

    /// <summary>
    /// Constructor.
    /// </summary>
	public MatchCrashlyticsService()
	{
	}

    /// <summary>
    /// Begin work.
    /// </summary>
	public override void Begin()
	{
		// Settings are applied first, so the first SetKeyValue calls use the configured buffered
		// keys; these three keys are written even if settings leave tracking disabled.
		ApplySettings();
		MailMessenger.Subscribe<QualityChangedMail>(this);

		SetKeyValue(MatchCrashlyticsKeys.MatchType, Match.instance.GetType().FullName);
		SetKeyValue(MatchCrashlyticsKeys.MatchState, Match.instance.matchState.ToString());
		SetKeyValue(MatchCrashlyticsKeys.Location, Match.instance.locationName);
	}

    /// <summary>
    /// End work.
    /// </summary>
	public override void End()
	{
		if (_enabled)
		{
			Disable();
		}
		MailMessenger.Unsubscribe<QualityChangedMail>(this);

		// Blanks every key written during this session by calling Crashlytics directly, bypassing
		// the buffer, so stale match values don't carry into later reports.
		foreach (var keyPair in _keyNamesCache)
		{
			Crashlytics.SetKeyValue(keyPair.Value, string.Empty);
		}
	}

	public IUpdatable next { get; set; }

	public IUpdatable prev { get; set; }

	public void DoUpdate()
	{
		// Each block runs only when its source exists and its interval has passed, then schedules
		// its next run one period ahead.
		if (_networkMatch != null && Time.realtimeSinceStartup > _nextMatchStatsUpdateTime)
		{
			NetworkMatchStats stats = _networkMatch.MatchStats;
			string value = string.Format("AvePing:{0};MaxPing:{1};MinPing:{2}", stats.AveragePing, stats.MaxPing, stats.MinPing);
			SetKeyValue(MatchCrashlyticsKeys.NetworkMatchStats, value);
			_nextMatchStatsUpdateTime = Time.realtimeSinceStartup + _matchStatsUpdatePeriod;
		}

		if (_matchStartTimeSet && Time.realtimeSinceStartup > _nextMatchTimeUpdateTime)
		{
			// Elapsed match time in seconds, formatted with the invariant culture so the decimal
			// separator is always a dot.
			string value = (Time.realtimeSinceStartup - Match.instance.matchStartTime).ToString(CultureInfo.InvariantCulture);
			SetKeyValue(MatchCrashlyticsKeys.MatchTime, value);
			_nextMatchTimeUpdateTime = Time.realtimeSinceStartup + _matchTimeUpdatePeriod;
		}

		if (_player != null && Time.realtimeSinceStartup > _nextActorPositionUpdateTime)
		{
			string value = _player.position.ToString();
			SetKeyValue(MatchCrashlyticsKeys.PlayerPosition, value);
			_nextActorPositionUpdateTime = Time.realtimeSinceStartup + _actorPositionUpdatePeriod;
		}

		// Sends all buffered values in one batch, then clears the buffer.
		if (_buffer.Count > 0 && Time.realtimeSinceStartup > _nextReadFromBufferTime)
		{
			foreach (KeyValuePair<string, string> keyValuePair in _buffer)
			{
				Crashlytics.SetKeyValue(keyValuePair.Key, keyValuePair.Value);
			}
			_buffer.Clear();
			_nextReadFromBufferTime = Time.realtimeSinceStartup + _readFromBufferPeriod;
		}
	}

	public void MailReceived(MatchStateChangedMailMessage message)
	{
		SetKeyValue(MatchCrashlyticsKeys.MatchState, message.State.ToString());
	}

	public void MailReceived(MatchGarageLoadedMessage message)
	{
		// The garage count is kept only once available mechs are loaded, since it is the baseline
		// for the spawned-mechs count.
		if (Match.instance.IsAvailableMechLoaded)
		{
			_garageMechsCount = Match.instance.availableMechsCount;
			SetKeyValue(MatchCrashlyticsKeys.GarageMechs, _garageMechsCount.ToString());
		}
	}

	public void MailReceived(QualityChangedMail message)
	{
		if (message.props is CrashlyticsServiceProperties)
		{
			ApplySettings();
		}
	}

	private void ApplySettings()
	{
		CrashlyticsServiceProperties settings = ApplicationContext.QualityService.GetQualityProperties<CrashlyticsServiceProperties>();
		// Enable or Disable runs only when the setting differs from the current state, so repeated
		// quality mails don't subscribe twice.
		if (_enabled != settings.MatchCrashlyticsService)
		{
			if (settings.MatchCrashlyticsService)
			{
				Enable();
			}
			else
			{
				Disable();
			}
		}

		_matchStatsUpdatePeriod = settings.MatchStatsUpdatePeriod;
		_matchTimeUpdatePeriod = settings.MatchTimeUpdatePeriod;
		_actorPositionUpdatePeriod = settings.ActorPositionUpdatePeriod;
		_readFromBufferPeriod = settings.ReadFromBufferPeriod;

		_bufferedKeys = settings.BufferedMatchCrashlyticsKeys;
	}

	private void Enable()
	{
		MailMessenger.Subscribe<MatchStateChangedMailMessage>(this);
		MailMessenger.Subscribe<MatchGarageLoadedMessage>(this);

		PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
		Match.instance.MatchStartTimeChangedEvent += OnMatchStartTimeChanged;
		Match.instance.OnMechResurrected += OnMechResurrected;

		// Called directly for the actor that already exists, because InstanceChangedEvent fires
		// only on later changes.
		OnPlayerActorChanged(PlayerActor.instance);

		UpdateQueue.AddToUpdateQueue(this);

		// Ping stats and connection state exist only for network matches; in other matches
		// _networkMatch stays null and the ping block in DoUpdate never runs.
		_networkMatch = Match.instance as NetworkMatch;
		if (_networkMatch != null)
		{
			_networkMatch.ConnectionStateChanged += OnConnectionStateChanged;
		}

		_enabled = true;
	}

	private void Disable()
	{
		MailMessenger.Unsubscribe<MatchStateChangedMailMessage>(this);
		MailMessenger.Unsubscribe<MatchGarageLoadedMessage>(this);

		PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
		Match.instance.MatchStartTimeChangedEvent -= OnMatchStartTimeChanged;
		Match.instance.OnMechResurrected -= OnMechResurrected;

		UnsubscribeToPlayerEvents();

		UpdateQueue.RemoveFromUpdateQueue(this);

		if (_networkMatch != null)
		{
			_networkMatch.ConnectionStateChanged -= OnConnectionStateChanged;
		}

		_enabled = false;
	}

	private void SetKeyValue(MatchCrashlyticsKeys key, string value)
	{
		string keyName;
		// Each enum value is converted to a string once and reused on every later write.
		if (!_keyNamesCache.TryGetValue(key, out keyName))
		{
			keyName = key.ToString();
			_keyNamesCache.Add(key, keyName);
		}

		// Example: with _bufferedKeys = PlayerPosition | PlayerHP, an HP change goes to _buffer
		// while a MatchState change is written at once.
		if ((_bufferedKeys & key) == 0)
		{
			Crashlytics.SetKeyValue(keyName, value);
		}
		else
		{
			_buffer[keyName] = value;
		}
	}

	private void PlayerClear()
	{
		SetKeyValue(MatchCrashlyticsKeys.PlayerPosition, string.Empty);
		SetKeyValue(MatchCrashlyticsKeys.PlayerHP, string.Empty);

		SetKeyValue(MatchCrashlyticsKeys.Ability, string.Empty);

		SetKeyValue(MatchCrashlyticsKeys.WeaponShooting, string.Empty);
		SetKeyValue(MatchCrashlyticsKeys.WeaponReloading, string.Empty);

		SetKeyValue(MatchCrashlyticsKeys.HasTarget, string.Empty);

		SetKeyValue(MatchCrashlyticsKeys.MechInfo, string.Empty);
		SetKeyValue(MatchCrashlyticsKeys.PlayerMoving, string.Empty);
	}

	/// <summary>
	/// Detaches every per-player handler and resets the weapon masks, so events from a previous
	/// actor can no longer update the keys.
	/// </summary>
	private void UnsubscribeToPlayerEvents()
	{
		if (_damageController != null)
		{
			_damageController.HPChangedEvent -= OnHpChanged;
			_damageController = null;
		}

		if (_ability != null)
		{
			_ability.ActiveStateChanged -= OnAbility;
			_ability = null;
		}

		if (_targetController != null)
		{
			_targetController.TargetChangedEvent -= OnTargetChanged;
			_targetController = null;
		}

		if (_animMotion != null)
		{
			_animMotion.MotionStateChangedEvent -= OnMovingStateChanged;
			_animMotion = null;
		}

		for (int i = 0; i < _subscribedWeapons.Count; i++)
		{
			if (_subscribedWeapons[i] != null)
			{
				_subscribedWeapons[i].ShootingStateChangedEvent -= OnShootingStateChanged;
				_subscribedWeapons[i].ReloadingEvent -= OnReloadingStateChanged;
			}
		}
		_subscribedWeapons.Clear();
		_shootingState = 0;
		_reloadingState = 0;
	}

	private void OnMatchStartTimeChanged(float time)
	{
		_matchStartTimeSet = true;
	}

	private void OnConnectionStateChanged(bool connectionState)
	{
		SetKeyValue(MatchCrashlyticsKeys.ConnectionState, connectionState.ToString());
	}

	private void OnMechResurrected(MechDataWrapper mechData)
	{
		_resurrectedMechsCount++;
		SetSpawnedMechsCount();
	}

	private void SetSpawnedMechsCount()
	{
		// Mechs taken from the garage plus resurrections, plus one for a live player; e.g. garage
		// 5, available 3, resurrected 1, player present gives 5 - 3 + 1 + 1 = 4.
		int spawnedMechsCount = _garageMechsCount - Match.instance.availableMechsCount + _resurrectedMechsCount;
		if (_player != null)
		{
			spawnedMechsCount++;
		}

		SetKeyValue(MatchCrashlyticsKeys.SpawnedMechsCount, spawnedMechsCount.ToString());
	}

	private void OnPlayerActorChanged(IActor player)
	{
		// Old subscriptions go first, so switching actors never leaves handlers on the previous
		// one.
		UnsubscribeToPlayerEvents();


		_player = player;

		// Recomputed before the null check, so a lost player also lowers the count.
		SetSpawnedMechsCount();

		if (_player == null)
		{
			// With no player, the player keys are blanked instead of left at the last actor's
			// values.
			PlayerClear();
			return;
		}

		// Handlers are attached only when the found component is the concrete class these handlers
		// need; otherwise that key is simply not tracked.
		_damageController = Iface.FindIface<IDamageController>(_player) as DamageController;
		if (_damageController != null)
		{
			_damageController.HPChangedEvent += OnHpChanged;
			SetKeyValue(MatchCrashlyticsKeys.PlayerHP, _damageController.hp.ToString(CultureInfo.InvariantCulture));
		}

		_ability = Iface.FindIface<IAbility>(_player) as NetworkAbility;
		if (_ability != null)
		{
			_ability.ActiveStateChanged += OnAbility;
		}

		_targetController = Iface.FindIface<ITargetController>(_player) as TargetController;
		if (_targetController != null)
		{
			_targetController.TargetChangedEvent += OnTargetChanged;
		}

		// MechInfo is the model name followed by one ";"-prefixed entry per slot, e.g.
		// "ModelA;Gun1;null" for two slots with the second empty.
		StringBuilder info = new StringBuilder();
		Mech mech = Iface.FindIface<Mech>(_player);
		if (mech != null)
		{
			info.Append(mech.GetModelName());
		}
		IEquipmentSlotCollection equipmentSlots = Iface.FindIface<IEquipmentSlotCollection>(_player);
		if (equipmentSlots != null)
		{
			for (int i = 0; i < equipmentSlots.count; i++)
			{
				IEquipment equipment = equipmentSlots[i].equipment;
				if (equipment == null)
				{
					info.Append(";null");
					continue;
				}

				info.AppendFormat(";{0}", equipment.equipmentName);

				ReadOnlyArray<object> components = equipment.components;
				for (int j = 0; j < components.count; j++)
				{
					// Only ShootingWeapon components are subscribed; each is recorded so
					// UnsubscribeToPlayerEvents can detach it later.
					ShootingWeapon shootingWeapon = components[j] as ShootingWeapon;
					if (shootingWeapon != null)
					{
						shootingWeapon.ShootingStateChangedEvent += OnShootingStateChanged;
						shootingWeapon.ReloadingEvent += OnReloadingStateChanged;
						_subscribedWeapons.Add(shootingWeapon);
					}
				}
			}
		}



		SetKeyValue(MatchCrashlyticsKeys.MechInfo, info.ToString());

		_animMotion = Iface.FindIface<IMotion>(_player) as AnimMotion;
		if (_animMotion != null)
		{
			_animMotion.MotionStateChangedEvent += OnMovingStateChanged;
		}
	}

	private void OnHpChanged(IDamageController damageController, DamageInfo damageInfo)
	{
		SetKeyValue(MatchCrashlyticsKeys.PlayerHP, damageController.hp.ToString(CultureInfo.InvariantCulture));
	}

	private void OnAbility(bool started)
	{
		SetKeyValue(MatchCrashlyticsKeys.Ability, started.ToString());
	}

	private void OnShootingStateChanged(int scheduledShotCount, bool changedByShot, IShootingWeapon weapon)
	{
		ShootingWeapon sWeapon = weapon as ShootingWeapon;
		if (sWeapon == null)
		{
			return;
		}

		// The slot index selects the bit; e.g. slots 0 and 2 shooting give mask 1 | 4 = 5, written
		// as "5".
		int idFlag = 1 << sWeapon.Equipment.slotIndex;

		// Any scheduled shots count as shooting; zero clears this slot's bit.
		if (scheduledShotCount > 0)
		{
			_shootingState |= idFlag;
		}
		else
		{
			_shootingState &= ~idFlag;
		}

		SetKeyValue(MatchCrashlyticsKeys.WeaponShooting, _shootingState.ToString());
	}

	private void OnReloadingStateChanged(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
	{
		ShootingWeapon sWeapon = weapon as ShootingWeapon;
		if (sWeapon == null)
		{
			return;
		}

		// Same per-slot bit scheme as shooting, e.g. only slot 1 reloading gives "2".
		int idFlag = 1 << sWeapon.Equipment.slotIndex;

		if (isReloading)
		{
			_reloadingState |= idFlag;
		}
		else
		{
			_reloadingState &= ~idFlag;
		}

		SetKeyValue(MatchCrashlyticsKeys.WeaponReloading, _reloadingState.ToString());
	}

	private void OnTargetChanged(IAimTarget target)
	{
		// Only whether a target exists is recorded, as "True" or "False", not which target it is.
		SetKeyValue(MatchCrashlyticsKeys.HasTarget, (target != null).ToString());
	}

	private void OnMovingStateChanged(bool isMoving, IActor actor)
	{
		SetKeyValue(MatchCrashlyticsKeys.PlayerMoving, isMoving.ToString());
	}
}
