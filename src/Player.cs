/*
 * Keeps the client's copy of the player profile fetched from the server, along with settings saved
 * in PlayerPrefs, behind one static facade. Login sets the request identity in AbstractResource
 * and stores the player id. The login path is LoadIDAndLogin, then LoginById, or the older
 * LoginBySocial or LoginBySavedId path. Load or LoadWithTypes then fetches the garage, and
 * SetGarageInfo stores the server params and the player, checks for rewards and passes the message
 * on to the menu controllers. LoadLightInfo refreshes the player while keeping the collections
 * from the last full load. Load, LoadLightInfo, SetName and CreateNew refuse to start while the
 * shared _waitResponse flag is set. Most getters fall back to defaults until _serverPlayerData or
 * _customParamsData arrives, and the static events tell listeners when data changes.
 */
#define APPMETR_ENABLED

using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using GameUI;

using ZENRIVAN.NativeServices;
using Scripts.Utils;
using Solvovel.App.Utils.Extensions;

using Game.Core;
using Game.Mail;
using ZENRIVAN.Logs;

using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Clan;
using BattleMechs.Client.Message.Common;
using BattleMechs.Client.Message.Config;
using BattleMechs.Client.Message.Error;
using BattleMechs.Client.Message.Event;
using BattleMechs.Client.Message.Inbox;
using BattleMechs.Client.Message.Matchmaking;
using BattleMechs.Client.Message.Mech;
using BattleMechs.Client.Message.Push;
using BattleMechs.Client.Message.Purchase;
using BattleMechs.Client.Message.Session;
using BattleMechs.Client.Message.Upgrade;
using Game.Equipment;
using Equipment = BattleMechs.Client.Message.Equipment;

using BattleMechs.Client.Message.Festival;

public static class Player
{
	/// <summary>
	/// Reward shown to the player, filled by FillCommonRewardInfo from a garage reward. At most one
	/// of rewardMech and rewardEquipment is set, because equipment is only looked up when the mech
	/// lookup returns null.
	/// </summary>
	public class CommonRewardInfo {

		public bool used = false;
		public string title = string.Empty;
		public int rewardSC = 0;
		public int rewardHC = 0;
		public int rewardXP = 0;
		public EquipmentFullInfo rewardEquipment = null;
		public MechFullInfo rewardMech = null;
	}

	/// <summary>
	/// Built by CheckLevelUpReward: the unlock lists come from the equipment, mech and feature
	/// lookups for newLevel, and the money, XP and item fields come from the same garage reward.
	/// </summary>
	public class LevelUpInfo : CommonRewardInfo {

		public int newLevel = 1;
		public List<EquipmentFullInfo> unlockedItems = new List<EquipmentFullInfo>();
		public List<MechFullInfo> unlockedMechs = new List<MechFullInfo>();
		public List<EquipmentFullInfo> unlockedItemUpgrades = new List<EquipmentFullInfo>();
		public List<MechFullInfo> unlockedMechUpgrades = new List<MechFullInfo>();
		public List<FeatureFullInfo> unlockedFeatures = new List<FeatureFullInfo>();
	}

	/// <summary>
	/// One unlocked-feature card: localization keys for its name and description plus an icon id,
	/// produced by GetUnlockedFeatures.
	/// </summary>
	public class FeatureFullInfo {

		public string nameLoc = string.Empty;
		public string descriptionLoc = string.Empty;
		public string iconId = string.Empty;
	}

	/// <summary>
	/// Per-event reward data: a rating position, currency and XP amounts, and arrays of mechs,
	/// equipment and item descriptions.
	/// </summary>
	public class EventRewardInfo
	{
		public class ItemInfo
		{
			public string type = string.Empty;
			public int level = 0;
			public string name = string.Empty;
			public MechFullInfo mech = null;
			public EquipmentFullInfo equipment = null;
		}

		public string eventName = string.Empty;
		public int ratingPosition = 0;
		public int sc = 0;
		public int hc = 0;
		public int xp = 0;
		public MechFullInfo[] mechs = null;
		public EquipmentFullInfo[] equipments = null;
		public ItemInfo[] itemsInfos = null;
	}

	public class EventRewards
	{
		public bool used = false;
		public EventRewardInfo[] rewards = null;
	}

	public enum PlayerLoggedState
	{
		WithSocial = 0,
		WithoutSocial = 1,
	}

	static int _selectedSlotIdx = 0;
	private static GarageMechsService _garageAdapter = null;
	private static bool _automatchEnabled = true;
	private static string _name = string.Empty;
	/// <summary>
	/// Null until a successful Load, LoadLightInfo or FinishTutorial, and set back to null by
	/// Reload. isLoaded and most getters test it before reading.
	/// </summary>
	static BattleMechs.Client.Message.FullPlayer _serverPlayerData = null;
	/// <summary>
	/// In-flight guard shared by Load, LoadLightInfo, SetName and CreateNew. Each sets it before
	/// its request and clears it in both callbacks, and a second call made while it is set fails at
	/// once with NetworkError.
	/// </summary>
	static bool _waitResponse = false;
	static Player.CommonRewardInfo _lastCommonRewardInfo = null;
	static Player.LevelUpInfo _lastLevelUpInfo = null;
	/// <summary>
	/// Cleared in SetGarageInfo and refilled only by ParseInbox, which adds the EVENT_FINISHED
	/// messages that carry eventInfo.
	/// </summary>
	static List<InboxMessage> _finisedEvents = new List<InboxMessage>();
	/// <summary>
	/// Product list replaced on each successful full Load.
	/// </summary>
	static List<ProductLiteMessage> _products = new List<ProductLiteMessage>();
	/// <summary>
	/// Server configuration taken from the garage message. Many getters default when it is null,
	/// but premiumProlongateThreshold, NewsAvailable, botMatchmakingDelay (with bots on) and
	/// GetUnlockedFeatures read it directly, so call them only after a load.
	/// </summary>
	static CustomParamsMessage _customParamsData = null;
	static EquipmentAdapter _equipmentAdapter = new EquipmentAdapter();
	static string _linkedSocialId = null;
	/// <summary>
	/// Request handle returned by GarageWithTypes, released in both of Load's callbacks.
	/// </summary>
	static Game.Core.Holder _holder_GarageWithTypes;
	/// <summary>
	/// Set by CreateNew and cleared by the next successful Load, which sends the starting money to
	/// analytics once.
	/// </summary>
	static bool _justCreated = false;

	private static IPresetsServerDataProvider _presetsServerData;

	private static BattleMechs.Client.Message.Collection<InboxMessage> _profileServerInboxMessages;
	
	/// <summary>
	/// Handle of the pending LightInfo request, released first in both of its callbacks.
	/// </summary>
	private static Game.Core.Holder _lightInfoReqHolder;
	
	private const string _defaultSceneAfterReload = "Menu";

	/// <summary>
	/// UpdateSave writes 2 here. LoadIDAndLogin treats 1 as an old save and sends it down the
	/// LoadOldIDAndLogin path.
	/// </summary>
	private const string _saveVersionKey = "SaveVersion";
	public const string _playerIdKey = "PlayerId";
	public const string _socialIdKey = "SocialId";
	/// <summary>
	/// Photon custom-property key, separate from the PlayerPrefs key _playerIdKey.
	/// </summary>
	public const string PhotonPlayerIdKey = "playerId";
	private const string _createdPlayerIdKey = "CreatedPlayerId";
	private const string _createdHereKey = "CreatedHere";
	private const string _playerNameKey = "PlayerName";
	private const string _enableBots = "EnableBots";
	private const string _matchStartedCount = "battle_count";
	private const string _unsupportedOSTimeKey = "LastUnsupportedOSPopupShowTime";
	private const string AppStoreReviewRequestCount = "AppStoreReviewRequestCount";
	private const string AppStoreLastReviewRequestTime = "AppStoreLastReviewRequestTime";

	/// <summary>
	/// Local countdowns for devices with a QWERTY keyboard. They start from defaults of 3 and 1 and
	/// are lowered by the Complete*Tutorial methods.
	/// </summary>
	private const string _preloaderTutorialCountKey = "PreloaderTutorialCountKey";
	private const string _battleTutorialCountKey = "BattleTutorialCountKey";

	//events
	public static string GetInvocationList(){
		var invocationList = new List<System.Action> {
			playerLoadedEvent,
			playerReloadingEvent,
			playerNameChangedEvent,
			playerParamsChangedEvent,
			playerLevelUpEvent,
			playerCommonRewardEvent
		};

		string result = string.Empty;
		foreach (var invocations in invocationList)
		{
			if (invocations == null)
				continue;

			var list = invocations.GetInvocationList();
			foreach (var i in list) 
			{
				result += string.Format("{0} | {1}\n", i.Method.Name, i.Target.GetType());
			}
		}

		return result;
	}

	public static event System.Action playerLoadedEvent;
	public static event System.Action playerReloadingEvent;
	public static event System.Action playerNameChangedEvent;
	public static event System.Action playerParamsChangedEvent;
	public static event System.Action playerLevelUpEvent;
	public static event System.Action playerCommonRewardEvent;

	public static BattleMechs.Client.Message.FullPlayer ServerPlayerData {
		get { return _serverPlayerData; }
	}

	/// <summary>
	/// Before a load this returns a new empty collection on each call, so anything added to it is
	/// not kept.
	/// </summary>
	public static BattleMechs.Client.Message.Collection<MechMessage> Mechs {
		get { return ServerPlayerData != null ? ServerPlayerData.mechs : new BattleMechs.Client.Message.Collection<MechMessage>(); }
	}

	public static bool isPlayerSetuped {
		get { return AbstractResource.IsAuthorised; }
	}

	public static string socialId {
		get { return _linkedSocialId; }
		set { _linkedSocialId = value; }
	}

	public static bool isLoaded {
		get { return _serverPlayerData != null; }
	}

	public static bool waitResponse {
		get { return _waitResponse; }
	}

	public static string id {
		get { return AbstractResource.PlayerId; }
	}

	/// <summary>
	/// True when level lies in the server's inclusive range. For example, with from 1 and to 5,
	/// level 3 gives true and level 6 gives false. Without params it gives false.
	/// </summary>
	public static bool NeedToShowNoobWindowForLeaveFromBattle
	{
		get
		{
			if (serverCustomParamsData == null)
			{
				return false;
			}
			var from = serverCustomParamsData.noRobotsViewModePrompt.fromValue;
			var to = serverCustomParamsData.noRobotsViewModePrompt.toValue;
			return level >= from && level <= to;	
		}
	}

	/// <summary>
	/// On QWERTY devices the tutorial shows while the local counter is above 0, which is three
	/// times from the default of 3. Elsewhere only the server flag decides, and it is false before
	/// params load.
	/// </summary>
	public static bool ShouldShowPreloaderTutorial => PlatformManagement.CurrentDevice.HasQwertyKeyboard ? PlayerPrefs.GetInt(_preloaderTutorialCountKey, 3) > 0 : (serverCustomParamsData != null && serverCustomParamsData.ShowPreloaderTutorial);
	
	public static bool ShouldShowBattleTutorial => PlatformManagement.CurrentDevice.HasQwertyKeyboard ? PlayerPrefs.GetInt(_battleTutorialCountKey, 1) > 0 : (serverCustomParamsData != null && serverCustomParamsData.showTutorial);

	// special case for 'qwerty keyboard' building because there is no need to ask users to find ESC button from keyboard
	public static void CompletePreloaderTutorial()
	{
		if (PlatformManagement.CurrentDevice.HasQwertyKeyboard)
		{
			var tutorialCount = PlayerPrefs.GetInt(_preloaderTutorialCountKey, 3);
			PlayerPrefs.SetInt(_preloaderTutorialCountKey, tutorialCount - 1);
		}
	}

	/// <summary>
	/// Same countdown for the battle tutorial with a default of 1, so a single call hides it on
	/// QWERTY devices.
	/// </summary>
	public static void CompleteBattleTutorial()
	{
		if (PlatformManagement.CurrentDevice.HasQwertyKeyboard)
		{
			var tutorialCount = PlayerPrefs.GetInt(_battleTutorialCountKey, 1);
			PlayerPrefs.SetInt(_battleTutorialCountKey, tutorialCount - 1);
		}
	}
	
	/// <summary>
	/// Stored as 1 or by removing the key, and the setter saves PlayerPrefs at once.
	/// </summary>
	public static bool isPlayerCreatedOnThisDevice {
		get { return (PlayerPrefs.GetInt(_createdHereKey, 0) != 0); }
		set {
			if (value) {
				PlayerPrefs.SetInt(_createdHereKey, 1);
			} else {
				PlayerPrefs.DeleteKey(_createdHereKey);
			}
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Kept as a decimal string because PlayerPrefs has no long type. 0 means the popup has never
	/// been shown.
	/// </summary>
	public static long lastUnsupportedOSPopupShowTime {
		get {
			if (PlayerPrefs.HasKey(_unsupportedOSTimeKey))
				return Convert.ToInt64(PlayerPrefs.GetString(_unsupportedOSTimeKey));
			else
				return 0;
		}
		set {
			PlayerPrefs.SetString(_unsupportedOSTimeKey, value.ToString());
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The setter changes only the in-memory value. SetLocalName also updates the server copy,
	/// PlayerPrefs and the Photon name.
	/// </summary>
	public static string name {
		get { return _name; }
		set { _name = value; }
	}

	/// <summary>
	/// Level, experience and thresholds all read 0 until the player is loaded.
	/// </summary>
	public static int level {
		get { return _serverPlayerData != null ? _serverPlayerData.level : 0; }
	}

	public static int experience {
		get { return _serverPlayerData != null ? _serverPlayerData.experience : 0; }
	}

	public static int experienceForNextLevel {
		get { return _serverPlayerData != null ? _serverPlayerData.nextLevelThreshold : 0; }
	}

	public static int experienceForPrevLevel {
		get { return _serverPlayerData != null ? _serverPlayerData.currentLevelThreshold : 0; }
	}

	/// <summary>
	/// Built from the server's soft and hard costs of the next hangar slot, or Price.InvalidPrice
	/// before a load. Price decides validity, which isNextGarageSlotAvailable reports.
	/// </summary>
	public static Price nextGarageSlotPrice {
		get { return _serverPlayerData != null ? new Price(_serverPlayerData.nextHangarSlotSoftCost, _serverPlayerData.nextHangarSlotHardCost, 0, 0) : Price.InvalidPrice; }
	}

	public static bool isNextGarageSlotAvailable {
		get { return nextGarageSlotPrice.IsValid; }
	}

	public static Player.LevelUpInfo lastLevelUpInfo {
		get { return _lastLevelUpInfo; }
	}

	public static FullPlayer serverPlayerData
    {
		get { return _serverPlayerData; }
	}
	
	public static CustomParamsMessage serverCustomParamsData
	{
		get { return _customParamsData; }
	}

	/// <summary>
	/// Reads _serverPlayerData with no null check, so it needs a loaded player.
	/// </summary>
	public static int leagueScore {
		get {
			return _serverPlayerData.leagueScores;
		}
	}
	public static string selectedMechId { get; set;}

	public static int renameCostHC {
		get { return _customParamsData != null ? _customParamsData.renamePriceHard : 0; }
	}

	public static int freeRenamesCount {
		get { return _serverPlayerData != null ? _serverPlayerData.freeRenames : 0; }
	}

	/// <summary>
	/// Reads _customParamsData with no null check, so it needs the server params.
	/// </summary>
	public static int premiumProlongateThreshold {
		get { return _customParamsData.premiumProlongateThreshold; }
	}
	
	public static int selectedSlotIdx { 
		get { return _selectedSlotIdx;} 
		set {_selectedSlotIdx = value;}
	}

	public static void OfferUpgrade( System.Action<SuggestionMessage> onOk, ErrorCallback onError = null) 
	{
		RestApiClient.CommonResource.Suggestion(
			// success
			onOk,
			// error callback
			onError
		);
	}
	
	/// <summary>
	/// Created on first access and kept for the rest of the session.
	/// </summary>
	public static GarageMechsService garage {
		get {
			if (_garageAdapter == null )
				_garageAdapter = new GarageMechsService();
			return _garageAdapter;
		}
	}

	/// <summary>
	/// Created lazily on first access, like garage.
	/// </summary>
	public static IPresetsServerDataProvider PresetsServerData => _presetsServerData ?? (_presetsServerData = new PresetsServerDataProvider());

	public static EquipmentAdapter equipment {
		get { return _equipmentAdapter; }
	}

	/// <summary>
	/// True only when a linked social id is stored and the platform's local user is authenticated
	/// with that same id.
	/// </summary>
	public static bool isLoggedInSocial { get{return (!string.IsNullOrEmpty (_linkedSocialId) && Social.localUser != null && Social.localUser.authenticated && Social.localUser.id == _linkedSocialId); } }

	public static List<ProductLiteMessage> products { get { return _products; } }

	public static ProductListMessage FullProductsData { get; private set; }

	/// <summary>
	/// Wipes every PlayerPrefs key, which includes the counters, settings and the FakePersistent_
	/// entries. It then writes the id back under the plain key, the created key and the persistent
	/// key, and saves.
	/// </summary>
	public static void ResetPlayerId(string playerId)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString(_playerIdKey, playerId);
		PlayerPrefs.SetString(_createdPlayerIdKey, playerId);
		PlayerPrefs.Save();
		SetPersistentString(_playerIdKey, playerId);
		SavePersistent();
	}

	/// <summary>
	/// Raised by AddMatchStart and used as the index into the bot wait timings.
	/// </summary>
	public static int matchStartCount {
		get { return PlayerPrefs.GetInt(_matchStartedCount, 0); }
	}

	public static bool IsBotMatchAvailable{
		get{return botMatchmakingDelay > 0f;}
	}

	public static bool NewsAvailable{
		get{
			return level >= serverCustomParamsData.newsFromLevel;
		}
	}

	/// <summary>
	/// Returns -1 when bots are off locally or the match count has reached maxGamesWithBots.
	/// Otherwise it returns the timing at the match count: with max 3 and 2 matches started, it
	/// returns botWaitTimings[2]. It expects botWaitTimings to have at least maxGamesWithBots
	/// entries.
	/// </summary>
	public static float botMatchmakingDelay {
		get {
			if (PlayerPrefs.GetInt(_enableBots, 0) == 0) {
				return -1;
			}
			if (matchStartCount >= _customParamsData.maxGamesWithBots) {
				return -1;
			}
			return _customParamsData.botWaitTimings[matchStartCount];
		}
	}

	/// <summary>
	/// A name saved in PlayerPrefs wins over the server name. Photon gets the bare name here, and
	/// the clan tag is added only by UpdateNetworkName.
	/// </summary>
	private static void LoadLocalName() {
		if (PlayerPrefs.HasKey(_playerNameKey)) {
			_name = PlayerPrefs.GetString(_playerNameKey);
		} else if (_serverPlayerData != null) {
			_name = _serverPlayerData.name;
		}
		PhotonNetwork.playerName = _name;
	}

	/// <summary>
	/// Keeps the in-memory name, the server copy, PlayerPrefs and Photon in step, then raises
	/// playerNameChangedEvent. PlayerPrefs is not saved here.
	/// </summary>
	private static void SetLocalName(string playerName) {
		_name = playerName;
		if (_serverPlayerData != null) {
			_serverPlayerData.name = _name;
		}
		PlayerPrefs.SetString(_playerNameKey, _name);
		UpdateNetworkName();
		if (playerNameChangedEvent != null) {
			playerNameChangedEvent();
		}
	}

	/// <summary>
	/// With a clan, the Photon name becomes the abbreviation in brackets before the name, for
	/// example "[ABC] Pilot". Without a clan it is the plain name.
	/// </summary>
	public static void UpdateNetworkName()
	{
		var clanController = MenuContext.ClanController;
		if (clanController != null && clanController.MyClanInstance != null)
		{
			PhotonNetwork.playerName = string.Format("[{0}] {1}", clanController.MyClanInstance.Abbreviation, _name);
		}
		else
		{
			PhotonNetwork.playerName = _name;
		}
	}

	/// <summary>
	/// Seconds left until premiumUntil, measured against server time. isPremium is true while this
	/// is above 0.
	/// </summary>
	public static float premiumRestTime {
		get { return _serverPlayerData != null ? ServerTimeUtils.GetDeltaTimeInSec(_serverPlayerData.premiumUntil) : 0f; }
	}

	/// <summary>
	/// Write-only. The value is ignored when no player is loaded. Otherwise it replaces
	/// premiumUntil and raises playerParamsChangedEvent.
	/// </summary>
	public static long premiumRestTimeLong {
		set { 
			if (_serverPlayerData != null) {
				_serverPlayerData.premiumUntil = value;
				if (playerParamsChangedEvent != null) {
					playerParamsChangedEvent();
				}
			}
		}
	}

	public static bool isPremium {
		get { return premiumRestTime > 0f; }
	}

	/// <summary>
	/// XP and soft-currency bonuses both use the same server premiumPercentage. The hard-currency
	/// bonus is always 0.
	/// </summary>
	public static int premiumPlusXP {
		get { return _customParamsData != null ? _customParamsData.premiumPercentage : 0; }
	}

	public static int premiumPlusSC {
		get { return _customParamsData != null ? _customParamsData.premiumPercentage : 0; }
	}

	public static int premiumPlusHC {
		get { return 0; }
	}

	/// <summary>
	/// Premium days granted by the two purchase tiers, or 0 without server params.
	/// </summary>
	public static int premiumDay_5_USD {
		get { return _customParamsData != null ? _customParamsData.premium499cDays : 0; }
	}

	public static int premiumDay_10_USD {
		get { return _customParamsData != null ? _customParamsData.premium999cDays : 0; }
	}

	public static bool isSuggestionsAvailable
	{
		get { return _customParamsData != null && _customParamsData.suggestionsAvailableSince <= level; }
	}

	/// <summary>
	/// This getter has a side effect: each read advances a saved counter. With premiumPopupRepeat
	/// 2, the first read resets the counter to 0 and returns true. The next reads move it to 1 and
	/// then 2 and return false, and the read that finds 2 resets it to 0 and returns true again, so
	/// every third read is true. Levels at or below premiumPopupLevel always return false without
	/// touching the counter.
	/// </summary>
	public static bool premiumPopupStatistic {
		get {
			if (_customParamsData == null || level <= _customParamsData.premiumPopupLevel)
				return false;

			if (!PlayerPrefs.HasKey("PremiumPopupStatisticRepeat") || PlayerPrefs.GetInt("PremiumPopupStatisticRepeat") >= _customParamsData.premiumPopupRepeat)
			{
				PlayerPrefs.SetInt("PremiumPopupStatisticRepeat", 0);
				return true;
			}

			PlayerPrefs.SetInt("PremiumPopupStatisticRepeat", PlayerPrefs.GetInt("PremiumPopupStatisticRepeat") + 1);
			return false;
		}
	}

	/// <summary>
	/// Defaults to disabled when server params are missing, while the other feature flags here
	/// default to off or 0.
	/// </summary>
	public static bool clansDisabled
	{
		get { return _customParamsData != null ? _customParamsData.clansDisabled : true; }
	}

	public static bool skinsEnabled
	{
		get { return _customParamsData != null ? _customParamsData.skinsEnabled : false; }
	}
	
	/// <summary>
	/// Needs the server params, a level at or above laboratoryAvailableSince, and the lab button
	/// not hidden.
	/// </summary>
	public static bool LaboratoryIsEnabled {
		get {
			return _customParamsData != null && level >= serverCustomParamsData.laboratoryAvailableSince && !serverCustomParamsData.notShowLabButton; }
	}

	/// <summary>
	/// Sends the AcceptABTest request and passes its purchase-verification response on to the
	/// callback.
	/// </summary>
	public static void GetFreePremium(Action<VerifyPurchaseResponse> action, ErrorCallback onError = null) { RestApiClient.PlayerResource.AcceptABTest(action, onError); }

	public static CustomParamsMessage CustomParamsData{ 
		get { return _customParamsData; }
	}

	public static bool ShareIsEnabled
	{
        get { return _customParamsData != null ? !_customParamsData.disableShare : false; }
    }
	
	public static bool DreamSquadIsEnabled { get {return _customParamsData != null ? _customParamsData.dreamSquadEnabled : false; }}
	public static int DreamSquadInviteeReward { get {return _customParamsData != null ? _customParamsData.dreamSquadInviteeReward : 0; }}
	public static bool DreamSquadApprequestBatchEnabled { get { return _customParamsData != null && _customParamsData.dreamSquadApprequestBatchEnabled; } }

	public static bool DuelIsEnabled { get { return _customParamsData != null && _customParamsData.duelEnabled; } }
	/// <summary>
	/// -1 without params. DuelAvailable is still false in that case because DuelIsEnabled is false.
	/// </summary>
	public static int DuelAvailableSince { get {return _customParamsData != null ? _customParamsData.duelAvailableSinceLevel : -1; }}
	public static string TermsUrl { get { return _customParamsData == null ? null : _customParamsData.LegalUrl; } }
	public static bool DuelAvailable { get { return DuelIsEnabled && DuelAvailableSince <= level; } }


	public static bool VideoAdEnabledByServer { get {
		return CustomParamsData != null && CustomParamsData.VideoAdEnabled;
	}}

	/// <summary>
	/// Boolean HUD settings from the server. Null when the params or their HudParameters are
	/// missing.
	/// </summary>
	private static BattleMechs.Client.Message.Collection<HUDMessageParamBoolean> HudFlags {
		get { return ((_customParamsData != null) && (_customParamsData.HudParameters != null)) ? _customParamsData.HudParameters.BooleanConfig : null; }
	}

	/// <summary>
	/// Looks up the entry named exactly "lockOnTarget". False when that entry is absent.
	/// </summary>
	public static bool IsTargetLockingEditable {
		get { 
			return HudFlags.May<BattleMechs.Client.Message.Collection<HUDMessageParamBoolean>, bool>(flags => {
				int index = flags.FindIndex(f => f.Name.Equals("lockOnTarget"));
				return ((index >= 0) && flags[index].Editable);
			}); 
		}
	}

	/// <summary>
	/// The getter reads the server-side value of the lockOnTarget entry. The setter sends a request
	/// only when the entry exists, and on success replaces all of HudParameters with the response.
	/// Until the response arrives the getter keeps the old value, and a failure leaves it unchanged
	/// because no error callback is passed.
	/// </summary>
	public static bool TargetLocking {
		get { 
			return HudFlags.May<BattleMechs.Client.Message.Collection<HUDMessageParamBoolean>, bool>(flags => {
				int index = flags.FindIndex(f => f.Name.Equals("lockOnTarget"));
				return ((index >= 0) && flags[index].Value);
			}); 
		}
		set { 
			HudFlags.May<BattleMechs.Client.Message.Collection<HUDMessageParamBoolean>>(flags => {
				int index = flags.FindIndex(f => f.Name.Equals("lockOnTarget"));
				if (index >= 0) {
					RestApiClient.PlayerResource.toggleLockChangeTarget(
						value, // flag value
						hudSettings =>
						{
							_customParamsData.HudParameters = hudSettings;
						}, // success
						null  // error callback
					);
				}
			}); 
		}
	}
	
	/// <summary>
	/// A level-up reward takes precedence. When CheckLevelUpReward handles it,
	/// playerCommonRewardEvent is not raised for the same reward.
	/// </summary>
	private static void CheckReward(GarageMessage fullGargeInfo)
	{
		if (CheckLevelUpReward(fullGargeInfo))
			return;

		if (fullGargeInfo != null && fullGargeInfo.garageReward != null) {
			_lastCommonRewardInfo = new CommonRewardInfo();
			FillCommonRewardInfo(_lastCommonRewardInfo, fullGargeInfo.garageReward);
			if (playerCommonRewardEvent != null) {
				playerCommonRewardEvent();
			}
		}
	}

	/// <summary>
	/// The reward's itemId is tried as a mech first and then as equipment. Both fields stay null
	/// when neither lookup finds it.
	/// </summary>
	private static void FillCommonRewardInfo(CommonRewardInfo rewardInfo, GarageReward reward) {
		rewardInfo.title = reward.title;
		rewardInfo.rewardSC = reward.soft;
		rewardInfo.rewardHC = reward.hard;
		rewardInfo.rewardXP = reward.exp;
		rewardInfo.rewardMech = garage.GetMechInfoById(reward.itemId);
		if (rewardInfo.rewardMech == null ) {
			rewardInfo.rewardEquipment = equipment.GetEquipmentById(reward.itemId);
		}
	}

	/// <summary>
	/// A level-up is recognised by the reward title "LEVEL_UP", and the new level comes from the
	/// message's player. The info is stored before the analytics call, the event and the mail
	/// message, so listeners can read lastLevelUpInfo.
	/// </summary>
	private static bool CheckLevelUpReward(GarageMessage fullGargeInfo)
	{
		string levelUpType = "LEVEL_UP";

		if (fullGargeInfo != null && fullGargeInfo.garageReward != null && fullGargeInfo.garageReward.title == levelUpType)
		{
			var newLevel = fullGargeInfo.fullPlayer.level;
			_lastLevelUpInfo = new LevelUpInfo() {
				newLevel = newLevel,
				unlockedItems = EquipmentAdapter.GetUnlockedEquipment(newLevel),
				unlockedMechs = ShopMechsService.GetUnlockedMechs(newLevel),
				unlockedItemUpgrades = EquipmentAdapter.GetUnlockedEquipmentUpgrades(newLevel),
				unlockedMechUpgrades = ShopMechsService.GetUnlockedMechUpgrades(newLevel),
				unlockedFeatures = GetUnlockedFeatures(newLevel)
			};
			FillCommonRewardInfo (_lastLevelUpInfo, fullGargeInfo.garageReward);
			AnalyticsUtils.TrackLevel(_lastLevelUpInfo.newLevel);
			playerLevelUpEvent.SafeInvoke();

			MailMessenger.AddMessageToInbox(new PlayerLevelUpMailMessge());

			return true;
		}

		return false;
	}

	/// <summary>
	/// Each feature matches only its exact unlock level. With questsAvailableSince 5, new level 5
	/// adds the quests card, while a jump from 4 straight to 6 adds nothing. It needs
	/// serverCustomParamsData to be loaded.
	/// </summary>
	public static List<FeatureFullInfo> GetUnlockedFeatures(int newLevel)
	{
		var features = new List<FeatureFullInfo>();

		if (newLevel == serverCustomParamsData.questsAvailableSince)
		{
			var feature = new FeatureFullInfo {
				nameLoc = "level_up/quests_header",
				descriptionLoc = "level_up/quests_description",
				iconId = "art_levelup_features_Quests",
			};

			features.Add(feature);
		}

		if (newLevel == ClanController.ClanSettings.MinClanParticipantLevel)
		{
			var feature = new FeatureFullInfo {
				nameLoc = "level_up/clan_header",
				descriptionLoc = "level_up/clan_description",
				iconId = "art_levelup_features_Clans",
			};

			features.Add(feature);
		}

		if (newLevel == serverCustomParamsData.laboratoryAvailableSince && !serverCustomParamsData.notShowLabButton)
		{
			var feature = new FeatureFullInfo {
				nameLoc = "level_up/workshop_header",
				descriptionLoc = "level_up/workshop_description",
				iconId = "art_levelup_features_Workshop",
			};

			features.Add(feature);
		}

		if (newLevel == serverCustomParamsData.platoonAvailableSince)
		{
			var feature = new FeatureFullInfo {
				nameLoc = "level_up/squad_header",
				descriptionLoc = "level_up/squad_description",
				iconId = "art_levelup_features_Group",
			};

			features.Add(feature);
		}

		if (newLevel == serverCustomParamsData.LeagueAvailableSinceLevel && MenuContext.LeagueManager.IsLeagueAvailable())
		{
			var feature = new FeatureFullInfo {
				nameLoc = "level_up/league_header",
				descriptionLoc = "level_up/league_description",
				iconId = "art_levelup_features_League",
			};

			features.Add(feature);
		}

		if (newLevel == Player.PresetsServerData.MinLevel && Player.PresetsServerData.Enabled)
		{
			var feature = new FeatureFullInfo {
				nameLoc = "hangars/name",
				descriptionLoc = "hangars/desc",
				iconId = "art_levelup_features_Group",
			};

			features.Add(feature);
		}

		return features;
	}

	/// <summary>
	/// Only refreshes the equipment and mech type tables. It does not check or set _waitResponse.
	/// </summary>
	public static void LoadTypes(System.Action onSuccess, Action<PlayerRequestFailInfo> onFail) {
		RestApiClient.CommonResource.AllTypes(
			//success
			allTypes => {

				EquipmentAdapter.SetServerEquipmentTypes (allTypes.equipmentTypes);
		        ShopMechsService.SetServerMechTypes(allTypes.mechTypes);

				if (onSuccess!=null) {
					onSuccess();
				}
			},
			// error callback
			(errCode, err, emsg) => {
				if (onFail != null) {
					onFail(RestClientUtils.GetFailInfo(errCode, err, emsg));
				}
			}
		);
	}

	/// <summary>
	/// Used for old saves with no stored id. On success it stores the server id and the current
	/// platform user's id as the persistent identity. On failure, when the EULA service takes the
	/// error and gets the retry action, onFail is not called.
	/// </summary>
	private static void LoginBySocial(System.Action onSuccess, System.Action<PlayerRequestFailInfo> onFail)
	{
		var eulaService = Game.Core.ApplicationContext.EulaService;
		RestApiClient.SessionResource.Login (eulaService.EulaChecked,
			// success
			(string sessionId, string serverPlayerId) => {
				_waitResponse = false;
				eulaService.Reset();
				UpdateSave();
				SetPersistentString(_playerIdKey, serverPlayerId);
				SetPersistentString(_socialIdKey, Social.localUser.id);
				SavePersistent();
				SetPlayerIdToPhoton(serverPlayerId);
				AnalyticsUtils.UpdateUserState();
				if (onSuccess != null) {
					onSuccess();
				}
			},
			// error callback
			(errCode, err, emsg) => {
				_waitResponse = false;
				System.Action retryAttempt = () =>
				{
					LoginBySocial(onSuccess, onFail);
				};
				if (eulaService.ResolveMessage(err, emsg, retryAttempt))
				{
					return;
				}
				if (onFail != null) {
					onFail(RestClientUtils.GetFailInfo(errCode, err, emsg));
				}
			});
	}

	/// <summary>
	/// Reads the id from the plain PlayerPrefs key used by old saves, not from the FakePersistent_
	/// copy.
	/// </summary>
	private static void LoginBySavedId(System.Action onSuccess, System.Action<PlayerRequestFailInfo> onFail)
	{
		LoginById(PlayerPrefs.GetString(_playerIdKey, String.Empty), null, onSuccess, onFail);
	}

	public static void LoadOldIDAndLogin(System.Action onSuccess, System.Action<PlayerRequestFailInfo> onFail)
	{
		if (!PlayerPrefs.HasKey(_playerIdKey)) 
		{
			LoginBySocial (onSuccess, onFail);
		} 
		else 
		{
			LoginBySavedId (onSuccess, onFail);
		}
	}

	/// <summary>
	/// Marks the save as version 2 so that later logins read the id through GetPersistentString.
	/// </summary>
	public static void UpdateSave() {
		PlayerPrefs.SetInt(_saveVersionKey, 2);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Sets the request credentials before calling Login. The identity is the given social id, or
	/// the stored one when null, and the identity type is the platform social name only when that
	/// identity is not empty. On failure onFail is called even after the EULA service has taken the
	/// error, unlike in LoginBySocial and CreateNew.
	/// </summary>
	public static void LoginById(string playerId, string associatedSocialId, System.Action onSuccess, System.Action<PlayerRequestFailInfo> onFail)
	{
		AbstractResource.PlayerId = playerId;
		if (associatedSocialId == null)
		{
			AbstractResource.IdentityId = GetPersistentString(_socialIdKey, String.Empty);
		} 
		else
		{
			AbstractResource.IdentityId = associatedSocialId;
		}
		if (!String.IsNullOrEmpty(AbstractResource.IdentityId))
		{
			AbstractResource.IdentityType = GCManager.SocialName();
		} 
		else
		{
			AbstractResource.IdentityType = String.Empty;
		}
		
		var eulaService = Game.Core.ApplicationContext.EulaService;
		
		_waitResponse = true;
		RestApiClient.SessionResource.Login (eulaService.EulaChecked,
			// success
			(string sessionId, string serverPlayerId) => {
				_waitResponse = false;
				eulaService.Reset();

				//если сервер вернул другой айдишник, надо сбросить старые данные и начать всё заново
				var currentPlayerId = GetPersistentString(_playerIdKey, String.Empty);
				if(serverPlayerId != currentPlayerId)
				{
					MenuContext.QuestsManager.Reset();
					MenuContext.TutorialQuests.Reset();
				}

				UpdateSave();
				
				SetPersistentString(_playerIdKey, serverPlayerId);
				SavePersistent();

				// A null associatedSocialId keeps the stored social link. A non-null one replaces
				// it and is saved.
				if (associatedSocialId == null)
				{
					_linkedSocialId = GetPersistentString(_socialIdKey, String.Empty);
				}
				else
				{
					_linkedSocialId = associatedSocialId;
					SetPersistentString(_socialIdKey, _linkedSocialId);
					SavePersistent();
				}

				SetPlayerIdToPhoton(serverPlayerId);

				AnalyticsUtils.Identify(id);
				AnalyticsUtils.UpdateUserState();
				if (onSuccess != null) {
					onSuccess();
				}
			},
			// error callback
			(errCode, err, emsg) => {
				_waitResponse = false;
				
				System.Action retryAttempt = () =>
				{
					LoginById(playerId, associatedSocialId, onSuccess, onFail);
				};
				eulaService.ResolveMessage(err, emsg, retryAttempt);
				
				var failInfo = RestClientUtils.GetFailInfo(errCode, err, emsg);
				onFail.SafeInvoke(failInfo);
			});
	}

	/// <summary>
	/// A version-1 save goes down the old-save path. Any other version uses the persistent player
	/// id, and an empty id fails at once with PlayerNotCreated without a request.
	/// </summary>
	public static void LoadIDAndLogin(System.Action onSuccess, Action<PlayerRequestFailInfo> onFail) {
		int saveVersion = PlayerPrefs.GetInt(_saveVersionKey, 0);
		var hasOldSave = saveVersion == 1;
		
		if (hasOldSave)
		{
			LoadOldIDAndLogin(onSuccess, onFail);
			return;
		}
		
		var currentPlayerId = GetPersistentString(_playerIdKey, string.Empty);

		if (string.IsNullOrEmpty(currentPlayerId))
		{
			onFail.SafeInvoke(new PlayerRequestFailInfo(PlayerRequestFailReason.PlayerNotCreated));
			return;
		}
		
		LoginById(currentPlayerId,null, onSuccess, onFail);
	}

	/// <summary>
	/// Refused while another request is pending. On success the new id is stored under the
	/// persistent player and created-player keys, and the player is marked as just created and as
	/// created on this device. The stored social link is cleared.
	/// </summary>
	public static void CreateNew(string playerName, System.Action playerCreatedEvent, System.Action<PlayerRequestFailInfo> playerCreateFailedEvent) {
		if (_waitResponse) {
			if (playerCreateFailedEvent != null) {
				playerCreateFailedEvent(new PlayerRequestFailInfo(PlayerRequestFailReason.NetworkError));
			}
			return;
		}
		_waitResponse = true;
		RestApiClient.PlayerResource.CreateNew(playerName, Game.Core.ApplicationContext.EulaService.EulaChecked,
			// success
			(playerId) => {
				Game.Core.ApplicationContext.EulaService.Reset();
				_waitResponse = false;
				_name = playerName;
				SetPersistentString(_playerIdKey, playerId);
				SetPersistentString(_createdPlayerIdKey, playerId);
				//сделано, чтобы не всплывало окно "включить бои с ботами", потому что там должен быть диалог с первым роботом в игре
				//из данной логики следует, что если не создавать нового игрока, а очищать данные аола на устройстве и 
				//заново заходить в игру, то окно включения ботов будет показано
				PlayerPrefs.SetInt(_enableBots, 1);;

				_justCreated = true;
				isPlayerCreatedOnThisDevice = true;
				PlayerPrefs.Save();

				SetPersistentString(_socialIdKey, string.Empty);
				SavePersistent();

				SetPlayerIdToPhoton(playerId);
				AnalyticsUtils.UpdateUserState();

				if (playerCreatedEvent != null) {
					playerCreatedEvent();
				}
			},
			// error callback
			(errCode, rerr, emsg) => {
				_waitResponse = false;
				
				System.Action retryAttempt = () =>
				{
					CreateNew(playerName, playerCreatedEvent, playerCreateFailedEvent);
				};
				
				// When the EULA service takes the error along with the retry action, the failure
				// callback and the session check are skipped.
				if (Game.Core.ApplicationContext.EulaService.ResolveMessage(rerr, emsg, retryAttempt))
				{
					return;
				}
				
				if (playerCreateFailedEvent != null) {
					playerCreateFailedEvent(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
				}
				CheckSessionLost(errCode, rerr);
			});
	}

	/// <summary>
	/// When Photon already carries a different player id, the hangar client is disconnected before
	/// the property is overwritten. The id is then always written.
	/// </summary>
	private static void SetPlayerIdToPhoton(string id) {
		if (PhotonNetwork.player != null && PhotonNetwork.player.customProperties != null) {
			if (PhotonNetwork.player.customProperties.ContainsKey(PhotonPlayerIdKey)) {
				if (string.CompareOrdinal((string)PhotonNetwork.player.customProperties[PhotonPlayerIdKey], id) != 0)
				{
					if(Game.Core.ApplicationContext.HangarClient != null)
					{
						Game.Core.ApplicationContext.HangarClient.Disconnect();
					}
				}
			}
		}
		var properties = new Hashtable();
		properties.Add(PhotonPlayerIdKey, id);
		PhotonNetwork.SetPlayerCustomProperties(properties);
	}

	/// <summary>
	/// Takes the highest matchmaking level among mechs with hangarSlot 0 or more and the equipment
	/// whose mechId matches them. For example, a slotted mech at 4 with an item at 6 gives 6. The
	/// result starts at 0 and is published to Photon as "level". Before a load it returns 0 without
	/// publishing.
	/// </summary>
	public static int UpdatePlayerMatchmakingLevel() {
		int iMaxLevel = 0;
		if (_serverPlayerData != null) {
			foreach (MechMessage mech in _serverPlayerData.mechs) {
				if (mech.hangarSlot < 0) {
					continue;
				}
				string mechId = mech.id;
				foreach (Equipment equipment in _serverPlayerData.equipment) {
					if (equipment.mechId == mechId) {
						if (iMaxLevel < equipment.matchmakingLevel ) {
							iMaxLevel = equipment.matchmakingLevel;
						}
					}
				}
				if (iMaxLevel < mech.matchmakingLevel) {
					iMaxLevel = mech.matchmakingLevel;
				}
			}
			var properties = new Hashtable();
			properties.Add("level", iMaxLevel);
            PhotonNetwork.SetPlayerCustomProperties(properties);
		}
		return iMaxLevel;
	}

	private static void ResetBadge() {
	}

	public static void Load(System.Action onSuccess, Action<PlayerRequestFailInfo> onFail) {
		Load(false, onSuccess, onFail);
	}

	public static void LoadWithTypes(System.Action onSuccess, Action<PlayerRequestFailInfo> onFail) {
		Load(true, onSuccess, onFail);
	}
	
	/// <summary>
	/// The guards fail at once, with NetworkError when a request is pending and NotLogged when not
	/// authorised. The local name goes to Photon before the request.
	/// </summary>
	private static void Load(bool loadTypes, System.Action onSuccess, Action<PlayerRequestFailInfo> onFail) {
		if (_waitResponse) {
			if (onFail != null) {
				onFail(new PlayerRequestFailInfo(PlayerRequestFailReason.NetworkError));
			}
			return;
		}
		if (!isPlayerSetuped) {
			if (onFail != null) {
				onFail(new PlayerRequestFailInfo(PlayerRequestFailReason.NotLogged));
			}
			return;
		}

		LoadLocalName();

		_waitResponse = true;
		
		Action<GarageMessage> onSuccessAction = (GarageMessage fullGarageInfo) => 
		{
			_waitResponse = false;
			
			// Type tables go in before SetGarageInfo, because the reward handling there looks up
			// mechs and equipment by id.
			if (loadTypes)
			{
				EquipmentAdapter.SetServerEquipmentTypes (fullGarageInfo.types.equipmentTypes);
				ShopMechsService.SetServerMechTypes (fullGarageInfo.types.mechTypes);
				SkinAdapter.SetServerEquipmentTypes (fullGarageInfo.types.skinTypes);
			}

			var player = fullGarageInfo.fullPlayer;
			SetGarageInfo(fullGarageInfo);

			if (_justCreated) 
			{
				AnalyticsUtils.TrackMoneyEarnEvent ("start", player.softMoney, player.hardMoney);
			}

			_justCreated = false;

			_products.Clear ();
			var productsLite = fullGarageInfo.products.productsLite;
			if (productsLite != null && productsLite.Count > 0) {
				_products.AddRange (productsLite);
			}
			UpdatePlayerMatchmakingLevel ();
			// The caller's onSuccess runs before PlayerContext is started and before
			// playerLoadedEvent is raised.
			if (onSuccess != null) {
				onSuccess();
			}

			if (App.Instance.FindContext<PlayerContext>() == null) {
				App.Instance.BeginContext("PlayerContext");
			}

			if (playerLoadedEvent != null) {
				playerLoadedEvent();
			}

			var qualityService = Game.Core.ApplicationContext.QualityService;
			qualityService.UpdateFromServer();
			
			HolderExtensions.SafeRelease(_holder_GarageWithTypes);
		};
		
		ErrorCallback onFailAction = (errCode, rerr, emsg) =>
		{
			_waitResponse = false;
			
			onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg));

			CheckSessionLost(errCode, rerr);
			HolderExtensions.SafeRelease(_holder_GarageWithTypes);
		};

		if (loadTypes)
		{
			_holder_GarageWithTypes = RestApiClient.CommonResource.GarageWithTypes(MenuContext.QuestsManager.LastModificationViewed, onSuccessAction, onFailAction);
		}
		else
		{
			RestApiClient.CommonResource.Garage(MenuContext.QuestsManager.LastModificationViewed, onSuccessAction, onFailAction);
		}

		ResetBadge();
	}

	private static int CountOfType(List<StringToString> pairs, string id) {
		var pair = pairs.Find(x => x.key.CompareTo(id) == 0);
		int count = 0;
		if (pair != null) {
			int.TryParse(pair.value, out count);
		}
		return count;
	}
	
	/// <summary>
	/// Order matters here. Server time is set first, and the custom params before SetPlayerData and
	/// CheckReward, because GetUnlockedFeatures reads them.
	/// </summary>
	private static void SetGarageInfo(GarageMessage fullGarageInfo)
	{
		ServerTimeUtils.SetServerTime(fullGarageInfo.timeMessage.millis);
		BattleMechs.Client.Message.FullPlayer player = fullGarageInfo.fullPlayer;
		_finisedEvents.Clear ();
		_customParamsData = fullGarageInfo.customParamsMessage;
		FestivalInfos = fullGarageInfo.Festivals;
		Player.SetPlayerData(player);
		CheckReward (fullGarageInfo);

		MenuContext.UpgradeController.Apply(fullGarageInfo);
		MenuContext.TutorialQuests.Apply(fullGarageInfo);
		MenuContext.QuestsManager.apply(fullGarageInfo);
		Laboratory.apply(fullGarageInfo);

		MailMessenger.AddMessageToInbox(new PlayerGarageMessageUpdated());
	}
	
	/// <summary>
	/// The new player object takes mechs, equipment, upgrades and systems from the current data, so
	/// those four keep their values from the last full Load. With nothing loaded yet, the player is
	/// stored as received.
	/// </summary>
	private static void SetLightInfo(FullPlayer player)
	{
		if (_serverPlayerData != null) {
			BattleMechs.Client.Message.FullPlayer fp = _serverPlayerData;
			player.mechs = fp.mechs;
			player.equipment = fp.equipment;
			player.upgrades = fp.upgrades;
			player.systems = fp.systems;
		}
		SetPlayerData(player);
	}
	
	/// <summary>
	/// Same guards as Load. On success it also raises playerLoadedEvent after the caller's
	/// callback.
	/// </summary>
	public static void LoadLightInfo(Action playerLoaded = null, Action<PlayerRequestFailInfo> playerLoadFailedEvent = null) {
		if (_waitResponse) {
			if (playerLoadFailedEvent != null) {
				playerLoadFailedEvent(new PlayerRequestFailInfo(PlayerRequestFailReason.NetworkError));
			}
			return;
		}
		if (!isPlayerSetuped) {
			if (playerLoadFailedEvent != null) {
				playerLoadFailedEvent(new PlayerRequestFailInfo(PlayerRequestFailReason.NotLogged));
			}
			return;
		}
		_waitResponse = true;

		_lightInfoReqHolder = RestApiClient.PlayerResource.LightInfo(
			// success
			player => {
				HolderExtensions.SafeRelease(_lightInfoReqHolder);
				_waitResponse = false;
				SetLightInfo(player);
				if (playerLoaded != null) {
					playerLoaded();
				}
				if (playerLoadedEvent != null) {
					playerLoadedEvent();
				}
			},
			// error callback
			(errCode, rerr, emsg) => {
				HolderExtensions.SafeRelease(_lightInfoReqHolder);
				
				_waitResponse = false;
				playerLoadFailedEvent.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
				CheckSessionLost(errCode, rerr);
			});
	}

	/// <summary>
	/// Replaces the whole player reference. SetLocalName then overwrites any locally saved name
	/// with the server name, and the name-changed and params-changed events are raised.
	/// </summary>
	private static void SetPlayerData(FullPlayer playerData)
	{
		_serverPlayerData = playerData;
		SetLocalName (_serverPlayerData.name);
        equipment.SetPlayerData (_serverPlayerData);


		_profileServerInboxMessages = playerData.inboxMessages;
		battleTag = playerData.tag;
		helpdeskGroups = playerData.helpdeskGroups;
		if (playerParamsChangedEvent != null)
		{
			playerParamsChangedEvent ();
		}
	}

	/// <summary>
	/// Keeps the name held before the request and restores it on failure. On success it uses up a
	/// free rename locally when one is left, and otherwise runs a full Load to refresh from the
	/// server.
	/// </summary>
	public static void SetName(string playerName, Action playerNameSavedEvent, Action<PlayerRequestFailInfo> playerNameSaveFailedEvent) {
		if (_waitResponse) {
			if (playerNameSaveFailedEvent != null) {
				playerNameSaveFailedEvent(new PlayerRequestFailInfo(PlayerRequestFailReason.NetworkError));
			}
			return;
		}
		if (!isPlayerSetuped) {
			if (playerNameSaveFailedEvent != null) {
				playerNameSaveFailedEvent(new PlayerRequestFailInfo(PlayerRequestFailReason.NotLogged));
			}
			return;
		}
		string oldName = _name;
		_waitResponse = true;
		RestApiClient.PlayerResource.Rename(playerName,
			// success
			(res) =>  {
				_waitResponse = false;
				AnalyticsUtils.UpdateUserState();
				SetLocalName(playerName);

				if (freeRenamesCount > 0) {
					_serverPlayerData.freeRenames--;
				} else {
					Load(null, null);
				}

				if (playerNameSavedEvent != null) {
					playerNameSavedEvent();
				}
			},
			// error callback
			(errCode, rerr, emsg) => {
				_waitResponse = false;
				SetLocalName(oldName);
				if (playerNameSaveFailedEvent != null) {
					playerNameSaveFailedEvent(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
				}
				CheckSessionLost(errCode, rerr);
			});
	}

	/// <summary>
	/// Has no _waitResponse guard. The response goes through SetLightInfo, so the collections from
	/// the last full load are kept.
	/// </summary>
	public static void FinishTutorial(System.Action onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		RestApiClient.PlayerResource.FinishTutorial(
			// success
			(lpi) => { 
				SetLightInfo(lpi);
				if (onSuccess != null) {
					onSuccess();
				}
		 	},
			// error callback
			(errCode, rerr, emsg) => {
				if (onFail != null) {
					onFail(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
				}
				CheckSessionLost(errCode, rerr);
			});
	}

	/// <summary>
	/// An empty code fails at once with RequestNotFound. On success the response's money totals
	/// overwrite the local values, and SetPlayerData is run again to raise the events. The callback
	/// gets the soft and hard deltas.
	/// </summary>
	public static void SubmitPromoCode(string code, System.Action<int, int> onSuccess, System.Action<PlayerRequestFailInfo> onFail) {
		if (string.IsNullOrEmpty(code)) {
			if (onFail != null) {
				onFail(new PlayerRequestFailInfo(PlayerRequestFailReason.RequestNotFound));
			}
			return;
		}

		RestApiClient.CommonResource.PromoCode(code,
				// success
				(vpr) => 	{
					if (_serverPlayerData != null) {
						_serverPlayerData.softMoney = vpr.softCount;
						_serverPlayerData.hardMoney = vpr.hardCount;
						SetPlayerData(_serverPlayerData);
					}

					if (vpr.deltaSoft > 0) {
						AnalyticsUtils.TrackScEvent("promo_code",vpr.deltaSoft);
					}
				
					if (vpr.deltaHard > 0) {
						AnalyticsUtils.TrackHcEvent("promo_code", vpr.deltaHard);
					}

					if (onSuccess != null) {
						onSuccess(vpr.deltaSoft, vpr.deltaHard);
					}
				},
				// error callback
				(errCode, rerr, emsg) => {
					if (onFail != null) {
						onFail(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
					}
					CheckSessionLost(errCode, rerr);
				}
		);
	}

	/// <summary>
	/// Runs in order: equipment loads only after the garage load succeeds, and either failure goes
	/// to OnFail.
	/// </summary>
	public static void LoadMechsAndEquip(System.Action OnSuccess, Action<PlayerRequestFailInfo> OnFail) {
		garage.Load(() => {
			equipment.LoadEquipment(() => {
				OnSuccess.SafeInvoke();
			}, 
			info => {
				OnFail.SafeInvoke(info);
			});
		}, 
		info => {
			OnFail.SafeInvoke(info);
		});
	}




	/// <summary>
	/// A LOST_SESSION error shows the no-connection popup, whose action runs Reload.
	/// </summary>
	private static void CheckSessionLost(int errCode, ResponseError respErr) {
		if (respErr == ResponseError.LOST_SESSION)
		{
			ErrorPopup.CreateNoConnection(Reload);
		}
	}

	public static void Reload() {
		Reload("player_reload");
	}

	/// <summary>
	/// Clears the player data so isLoaded turns false, loads the given scene or "Menu", and raises
	/// playerReloadingEvent last.
	/// </summary>
	public static void Reload(string source, string sceneAfterReload = null) {
		_serverPlayerData = null;
		MailMessenger.AddMessageToInbox(new PlayerReloadMailMessage());
		Game.Core.ApplicationContext.LevelController.LoadScene(string.IsNullOrEmpty(sceneAfterReload) ?
				                                                _defaultSceneAfterReload : sceneAfterReload, -1, null, source);
		if (playerReloadingEvent != null) {
			playerReloadingEvent();
		}
	}

	/// <summary>
	/// Each call raises the count by one and saves, which moves botMatchmakingDelay to the next
	/// timing.
	/// </summary>
	public static void AddMatchStart() {
		PlayerPrefs.SetInt(_matchStartedCount, PlayerPrefs.GetInt(_matchStartedCount, 0) + 1);
		PlayerPrefs.Save();
	}
	
	public static void SavePersistent()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Persistent strings are PlayerPrefs entries under a "FakePersistent_" prefix. The same
	/// logical key can therefore exist twice, as the plain entry read by old saves and as the
	/// prefixed one, and PlayerPrefs.DeleteAll removes both.
	/// </summary>
	public static string GetPersistentString(string key, string defaultStr)
	{
		var fakeKey = "FakePersistent_" + key;
		return PlayerPrefs.GetString(fakeKey, defaultStr);
	}
	
	public static void SetPersistentString(string key, string valueStr)
	{
		var fakeKey = "FakePersistent_" + key;
		PlayerPrefs.SetString(fakeKey, valueStr);
	}

	public static void DeletePersistentString(string key)
	{
		var fakeKey = "FakePersistent_" + key;
		if(PlayerPrefs.HasKey(fakeKey))
		{
			PlayerPrefs.DeleteKey(fakeKey);
		}
	}

	public static string battleTag {get; private set;}
	
	/// <summary>
	/// Sorts the stored profile inbox by type. FESTIVAL is skipped, and unknown types, as well as
	/// EVENT_FINISHED without eventInfo, become generic inbox mail. Each call adds again, so a
	/// second call before the next SetGarageInfo duplicates the finished-event entries.
	/// </summary>
	public static void ParseInbox() 
	{
		if (_profileServerInboxMessages == null) return;
		
		foreach (BattleMechs.Client.Message.InboxMessage m in _profileServerInboxMessages) {
			// parse temporaryly saved messages
			if (m.type == "EVENT_FINISHED" && m.eventInfo != null) {
				_finisedEvents.Add(m);
			} else if (m.type == "PURCHASE_GIFT") {
				MailMessenger.AddMessageToInbox(new ClanGiftMailMessage(m));
			} else if (m.type == "NOTIFICATION") {
				MailMessenger.AddMessageToInbox(new NotificationMailMessage(m));
			} else if (m.type == "REWARD") {
				MailMessenger.AddMessageToInbox(new RewardMailMessage(m));
			} else if (m.type == "INTERNAL") {
				MailMessenger.AddMessageToInbox(new InternalMailMessage(m));
			} else if (m.type == "RATE_APP") {
				MailMessenger.AddMessageToInbox(new RateAppMailMessage(m));
			} else if (m.type == "WELCOME_BONUS") {
				MailMessenger.AddMessageToInbox(new WelcomeBonusMailMessage(m));
			} else if (m.type == "JOIN_BY_POST_REWARD") {
				MailMessenger.AddMessageToInbox(new InvitedRewardMessage(m));
			} else if (m.type == "INVITEE_REWARD") {
				MailMessenger.AddMessageToInbox(new InviterRewardMailMessage(m));
			} else if (m.type == "FESTIVAL") {
				continue;
			} else if (m.type == "YOUTUBE_WELCOME_BONUS") {
				MailMessenger.AddMessageToInbox(new WelcomeBonusMailMessage(m));
			} else {
				MailMessenger.AddMessageToInbox(new InboxMailMessage(m));
			}
		}
	}

	public static List<string> helpdeskGroups { get; private set; }
	
	/// <summary>
	/// Stored per player id, so each account keeps its own support address. The setter does not
	/// save PlayerPrefs.
	/// </summary>
	public static string EmailForSupport
	{
		get { return PlayerPrefs.GetString(String.Format("SUPPORT_EMAIL_{0}", id), string.Empty); }
		set { PlayerPrefs.SetString(String.Format("SUPPORT_EMAIL_{0}", id), value); }
	}

	/// <summary>
	/// True only at level 1, with the server's inBattleAtOnce flag set and the local flag not
	/// turned off. The setter changes only the local flag.
	/// </summary>
	public static bool AutomatchEnabled
	{
		get { return _automatchEnabled && serverCustomParamsData != null && serverCustomParamsData.inBattleAtOnce && level==1; }
		set { _automatchEnabled = value; }
	}

	public static int ReviewRequestCount
	{
		get { return PlayerPrefs.GetInt(AppStoreReviewRequestCount, 0); }
		set
		{
			PlayerPrefs.SetInt(AppStoreReviewRequestCount, value);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Saved as a decimal string because PlayerPrefs has no long type. 0 when it has never been
	/// set.
	/// </summary>
	public static long LastReviewRequestTime
	{
		get
		{
			if (PlayerPrefs.HasKey(AppStoreLastReviewRequestTime))
				return Convert.ToInt64(PlayerPrefs.GetString(AppStoreLastReviewRequestTime));
			else
				return 0;
		}
		set
		{
			PlayerPrefs.SetString(AppStoreLastReviewRequestTime, value.ToString());
			PlayerPrefs.Save();
		}
	}

	public static bool BuffsAvailable
	{
		get { return _customParamsData != null && _customParamsData.BuffAvailableFromLevel <= level; }
	}
	
	/// <summary>
	/// Replaced from the garage message in SetGarageInfo on each full load.
	/// </summary>
	public static List<FestivalInfoMessage> FestivalInfos { get; set; }
}
