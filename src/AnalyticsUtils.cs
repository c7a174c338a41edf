/*
 * Forwards gameplay, economy, network, matchmaking and diagnostic events from across the client to
 * the AppMetr analytics SDK, and sends purchase and level-up reports to AppsFlyer, Firebase and
 * FacebookAnaliticUtils as well. Begin configures AppMetr first and only then marks the controller
 * started, because TrackSession records nothing until that flag is set; TrackSession runs again on
 * resume and on Identify. Most methods are static: each builds a property dictionary, fills it and
 * passes it with an event name to AppMetr. Calls to methods marked Conditional("APPMETR_ENABLED")
 * are dropped by the compiler unless that symbol is defined. Shared helpers add match and
 * performance snapshots, and attribution data passes through a key whitelist before it is attached
 * to the user.
 */
using BattleMechs.Client.Message;
using Game.Network;
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using Game.Core;
using Game.LOD;
using Game.Logger;
using MiniJSON;
using System.Collections.Generic;
using ZENRIVAN.NativeServices;
using Game.Localization;
using ZENRIVAN.Logs;
using Game.Match;
using Game.Utils;
using System.IO;
using ZENRIVAN.ResourceSystem;
using Scripts.Utils;
using Math = System.Math;

/// <summary>
/// Derives from PausableController so it receives AppPauseMessage and AppQuitMessage through the
/// MailReceived overrides. All tracking state is static, so static calls work without an instance,
/// but session tracking waits until Begin has run on one.
/// </summary>
public class AnalyticsUtils : PausableController 
{
    /// <summary>
    /// Source strings that callers pass as source values; MechSwitchSource also serves as the event
    /// name in TrackMechSwitch.
    /// </summary>
    public const string QuickPanelSource = "Hangar/quick_panel";
    public const string InstantSource = "pop-up/instant";
    public const string CurrentSource = "pop-up/current";
    public const string SkipDismissSource = "pop-up/skip_dismiss";
    public const string UpgradeSource = "pop-up/upgrade";
	public const string UpgradeFinishdSource = "pop-up/upgrade_finished";
    public const string MechSwitchSource = "mech_switch";
    public const string EquipSwithSource = "equip_switch";
    public const string EquipSlotsSource = "equip_slots";

    /// <summary>
    /// A static flag shared by all instances. Only Start sets it, and nothing here clears it. It
    /// gates TrackSession and UpdateUserState, so no session or state is sent before AppMetr.Setup
    /// has run in Begin.
    /// </summary>
    static bool _isStarted = false;

    /// <summary>
    /// Values and keys for the session's launch-source and network-type properties. LaunchSourceKey
    /// ("source") is also the property name for the source argument in many events below.
    /// </summary>
    const string LaunchTypePushKey = "push";
    const string LaunchTypeDefaultKey = "default";
    const string LaunchSourceKey = "source";
    const string LaunchNetworkType = "networkType";

    const string NotificationMessageKey = "notifMessage";
    const string StoreKey = "store";
    const string BetaClient = "betaClient";

    /// <summary>
    /// TrackLevel treats this level as the end of the tutorial; level 3 is hard-coded there as the
    /// tutorial start.
    /// </summary>
    public const int TutorialFinishLevel = 5;
    public const string SlideWithTilesId = "standart_window";
    /// <summary>
    /// AttachAttributionData moves this key to AppsFlyerRetargetingCampaignKey before attaching.
    /// </summary>
    public const string AppsFlyerCampaignKey = "campaign";
    public const string AppsFlyerRetargetingCampaignKey = "retargeting_сampaign";

    /// <summary>
    /// Only these keys survive FilterProperties; any other key in conversion or attribution data is
    /// dropped before AppMetr sees it.
    /// </summary>
    private static List<string> _attachPropertiesWhiteList = new List<string>
    {
        "af_status", "media_source", "campaign", "af_siteid"
    };


    /// <summary>
    /// Setup must come before Start, because Start triggers the first TrackSession, which needs a
    /// configured AppMetr.
    /// </summary>
    public override void Begin()
    {
        base.Begin();
        LaunchAppMetr();
        Start();
    }

	/// <summary>
	/// The call inside compiles away without APPMETR_ENABLED, which leaves this handler empty.
	/// </summary>
	public override void MailReceived(AppPauseMessage message)
	{
		OnAppPause(message.Pause);
	}

	/// <summary>
	/// Quitting is reported to AppMetr as a pause, not as a separate event.
	/// </summary>
	public override void MailReceived(AppQuitMessage message)
	{
		OnAppQuit();
	}

    /// <summary>
    /// Sets the shared started flag before tracking, because TrackSession returns early while the
    /// flag is false.
    /// </summary>
    private void Start()
    {
        _isStarted = true;

		TrackSession();
    }

    /// <summary>
    /// Calls to this method exist only in builds that define APPMETR_ENABLED. Elsewhere the
    /// compiler removes them, and their arguments are not evaluated.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
	private void OnAppPause(bool pause)
	{
		Appmetr.Unity.AppMetr.OnPause(pause);

        // Only a resume (pause false) starts a new session event; pausing just informs AppMetr.
        if (!pause)
        {
            TrackSession();
        }
	}

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
	private void OnAppQuit()
	{
		Appmetr.Unity.AppMetr.OnPause(true);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
    private void LaunchAppMetr() 
	{
		// An explicit null authority is passed along with the deploy token from the active build
		// config.
		string authority = null;
		Appmetr.Unity.AppMetr.Setup(BuildSettings.BuildInfo.CurrentConfig.AppMetrDeployToken, authority, null);
	}

    /// <summary>
    /// TrackSquadInvite sends this outcome as the member name through ToString, so renaming a
    /// member changes the value that is sent.
    /// </summary>
    public enum InvitationStatus
    {
        Accepted,
        Declined,
        Timeout,
    }

    /// <summary>
    /// Sends value as given: negative values mark spending (see TrackMoneyConsumeEvent) and
    /// positive ones mark earning.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackScEvent(string itemId, long value)
    {
		var badPropertys = new Dictionary<string, object>
			{
				{ "item_ID", itemId },
				{ "value", value }
			};

		Appmetr.Unity.AppMetr.TrackEvent("soft_currency", badPropertys);
    }

    /// <summary>
    /// The hard-currency counterpart of TrackScEvent; value is an int here, while soft currency
    /// takes a long.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackHcEvent(string itemId, int value)
    {
		var badPropertys = new Dictionary<string, object>
			{
				{ "item_ID", itemId },
				{ "value", value }
			};

		Appmetr.Unity.AppMetr.TrackEvent("hard_currency", badPropertys);
    }

    /// <summary>
    /// Reports at most one event. Hard currency wins when it is positive; otherwise soft currency
    /// is used. For example (item, 100, 5) sends only hard_currency with -5, and (item, 100, 0)
    /// sends soft_currency with -100. Values are negated to mark spending.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackMoneyConsumeEvent(string itemId, int scValue, int hcValue)
    {
        // don't send 0 values
        if (hcValue > 0)
        {
            TrackHcEvent(itemId, -hcValue);
        }
        else if (scValue > 0)
        {
            TrackScEvent(itemId, -scValue);
        }
    }

    /// <summary>
    /// Unlike the consume case, both currencies can be reported, each as its own positive event.
    /// Zero or negative amounts send nothing.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackMoneyEarnEvent(string itemId, long scValue, int hcValue)
    {
        // don't send 0 values

        if (hcValue > 0)
        {
            TrackHcEvent(itemId, hcValue);
        }

        if (scValue > 0)
        {
            TrackScEvent(itemId, scValue);
        }
    }

    /// <summary>
    /// Not conditional, so its AppMetr, AppsFlyer and Facebook calls run in every build. One
    /// product and purchase feed three payment reports, each with its own set of keys.
    /// </summary>
    public static void TrackAppStorePayment(MoneyController.Product product, OnePF.Purchase purchase, string payload, string source)
    {
        var properties = new Dictionary<string, object>();
        string transactionId = purchase.OrderId;
        string currencyCode = product.CurrencyCode;
        // The store SKU goes under orderId, and the purchase's OrderId is sent as transactionId.
        properties.Add("orderId", product.Sku);
        properties.Add("transactionId", transactionId);
        properties.Add("psUserSpentCurrencyCode", currencyCode);
        properties.Add("psUserSpentCurrencyAmount", product.Price);
        // Country is added to the AppMetr payload only when present; the Facebook dictionary below
        // adds it unconditionally.
        if (!string.IsNullOrEmpty(product.CountryCode))
            properties.Add("psUserStoreCountryCode", product.CountryCode);
        properties.Add("psAppCurrencyCode", product.Type.ToString());
        properties.Add("psAppCurrencyAmount", product.Amount);

        // A nested dictionary sent under the properties key, holding the payload and the caller's
        // source.
        var property = new Dictionary<string, object>();
        property.Add("payload", payload);
        property.Add(LaunchSourceKey, source);
        properties.Add("properties", property);
        properties.Add("processor", "google_checkout");
        Appmetr.Unity.AppMetr.TrackPayment(properties);

        // AppsFlyer rich events take a string dictionary, so the price is passed through ToString.
        AppsFlyer.setCurrencyCode(currencyCode);
        Dictionary<string, string> afProps = new Dictionary<string, string>();
        afProps.Add("af_currency", currencyCode);
        afProps.Add("af_revenue", product.Price.ToString());
        afProps.Add("af_content_id", product.Sku);
        AppsFlyer.trackRichEvent("af_purchase", afProps);

        //FB Purchase
        var purchaseInfo = new Dictionary<string, object>();
        purchaseInfo.Add("psUserSpentCurrencyCode", currencyCode);
        purchaseInfo.Add("psUserSpentCurrencyAmount", product.Price);
        purchaseInfo.Add("psUserStoreCountryCode", product.CountryCode);
        purchaseInfo.Add("psAppCurrencyCode", product.Type.ToString());
        purchaseInfo.Add("psAppCurrencyAmount", product.Amount);
        FacebookAnaliticUtils.LogPurchaseEvent(product.Price, currencyCode, purchaseInfo);
    }

    /// <summary>
    /// Sends an AppsFlyer event named NPU with no properties. It is not conditional, so it runs in
    /// every build.
    /// </summary>
    public static void TrackFirstPayment()
    {
        Dictionary<string, string> afProps = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent("NPU", afProps);
    }

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackChatMessage(string channel, ChatMessage message, string xmlMessage, bool success)
	{
		// Message length is taken from the XML form of the message, not from the displayed text.
		int messageLength = xmlMessage.Length;
		// The placeholders UNDEFINED and -1 are sent when there is no clan controller or the
		// player has no clan.
		string clanId = "UNDEFINED";
		int clanMembersCount = -1;
		int clanMembersOnlineCount = -1;
		if (MenuContext.ClanController != null && MenuContext.ClanController.MyClanInstance != null)
		{
            clanId = MenuContext.ClanController.MyClanInstance.Id.ToString();
            clanMembersCount = MenuContext.ClanController.MyClanInstance.ParticipantsCount(false);
            clanMembersOnlineCount = MenuContext.ClanController.MyClanInstance.ParticipantsCount(true);
		}

		var props = new Dictionary<string, object>();
		props.Add("chatChannel", channel);
		props.Add("clanId", clanId);
		props.Add("clanMembersCount", clanMembersCount);
		props.Add("clanMembersOnlineCount", clanMembersOnlineCount);
		props.Add("messageLength", messageLength);
		props.Add("messageTime", message.Time);
		props.Add("success", success);

		Appmetr.Unity.AppMetr.TrackEvent("chat/message", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void MasterServerManagerFinish(bool success, string master)
	{
		var props = new Dictionary<string, object>();
		props.Add("Result", success);
		props.Add("Master", master);
		Appmetr.Unity.AppMetr.TrackEvent("master_server_manager_finish", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void ProfileServerRequestError(string path, int returnCode)
	{
		var props = new Dictionary<string, object>();
		props.Add("Path", path);
		props.Add("ReturnCode", returnCode);
		Appmetr.Unity.AppMetr.TrackEvent("profile_server_request_error", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void PhotonServerRequestError(string path, int returnCode, string server)
	{
		var props = new Dictionary<string, object>();
		props.Add("Path", path);
		props.Add("ReturnCode", returnCode);
		props.Add("Server", server);
		Appmetr.Unity.AppMetr.TrackEvent("photon_server_request_error", props);
	}

	/// <summary>
	/// Every network_match event starts from CreateNetworkMatchProps, so each carries the same
	/// match and Photon snapshot plus its own event-specific keys.
	/// </summary>
	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchConnect(INetworkMatch match, int reconnectionCount)
	{
		var props = CreateNetworkMatchProps(match);
		props.Add("matchReconnectionCount", reconnectionCount);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/connect", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchConnected(INetworkMatch match, int reconnectionCount)
	{
		var props = CreateNetworkMatchProps(match);
		props.Add("matchReconnectionCount", reconnectionCount);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/connected", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchJoinRoomFailed(INetworkMatch match, short returnCode, string debugMessage)
	{
		var props = CreateNetworkMatchProps(match);
		props.Add("returnCode", returnCode);
		props.Add("debugMessage", debugMessage);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/join_room_failed", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchConnectionFinished(INetworkMatch match, NetworkManager.Result result, int reconnectionCount)
	{		
		var props = CreateNetworkMatchProps(match);
		// The G format sends the enum member name rather than its number.
		props.Add("result", result.ToString("G"));
		props.Add("matchReconnectionCount", reconnectionCount);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/connection_finished", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchStartMatch(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/start_match", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchFinished(INetworkMatch match, MatchState finishState)
	{
		var props = CreateNetworkMatchProps(match);
		// finishState is added as the enum value itself, not as a string, unlike result in
		// NetworkMatchConnectionFinished.
		props.Add("finishState", finishState);
		// Adds performance and leaked-atlas stats. Both helpers use Dictionary.Add, which throws
		// on a duplicate key, so these keys must stay distinct from the CreateNetworkMatchProps
		// keys.
		AddMatchFinishedStats(props);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/finished", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchOnLeftRoom(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/left_room", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchDisconnectedFromPhoton(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/disconnected_from_photon", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchConnectionCheckFailed(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/connection_check_failed", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchStart(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/start", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchLeave(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		// Leave carries the same end-of-match stats as Finished, so performance is reported on
		// both exit paths.
		AddMatchFinishedStats(props);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/leave", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchDestroy(INetworkMatch match)
	{
		var props = CreateNetworkMatchProps(match);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/destroy", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void NetworkMatchPause(INetworkMatch match, bool pause)
	{
		var props = CreateNetworkMatchProps(match);
		props.Add("pause", pause);
		Appmetr.Unity.AppMetr.TrackEvent("network_match/pause", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void LevelControllerLoadLevel(string levelName, int sceneIndex, int fromSceneIndex, string previousLevelName, string source)
	{
		var props = new Dictionary<string, object>();
		props.Add("sceneName", levelName);
		props.Add("sceneIndex", sceneIndex);
		props.Add("fromSceneIndex", fromSceneIndex);
        props.Add("fromSceneName", previousLevelName);
		props.Add(LaunchSourceKey, source);
		Appmetr.Unity.AppMetr.TrackEvent("level_controller/loadlevel", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void GoToMatch(string locationName, string matchId, int teamIndex, string serverAddress, int mmWaitTime, string mmType, string source)
	{
		var props = new Dictionary<string, object>();
		props.Add("locationName", locationName);
		props.Add("matchId", matchId);
		props.Add("teamIndex", teamIndex);
		props.Add("serverAddress", serverAddress);
		props.Add("mmType", mmType);
		props.Add("mmWaitTime", mmWaitTime);
		// source is optional here: null or empty leaves the key out entirely.
		if (!string.IsNullOrEmpty(source))
		{
			props.Add(LaunchSourceKey, source);
		}

		Appmetr.Unity.AppMetr.TrackEvent("matchmaker/go_to_match", props);
		// Forces queued AppMetr events out right after this one is tracked.
		Appmetr.Unity.AppMetr.Flush();
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void OnMatchSceneLoaded(string locationName, string matchId, int teamIndex, string serverAddress)
	{
		var props = new Dictionary<string, object>();
		props.Add("locationName", locationName);
		props.Add("matchId", matchId);
		props.Add("teamIndex", teamIndex);
		props.Add("serverAddress", serverAddress);
		Appmetr.Unity.AppMetr.TrackEvent("matchmaker/match_scene_loaded", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void OnMatchmakingFailed(ResponseError code, string message, string type)
	{
		var props = new Dictionary<string, object>();
		// The error code is stored as the enum value, not as a string.
		props.Add("errorCode", code);
		props.Add("errorMessage", message);
        props.Add("mmType", type);
		Appmetr.Unity.AppMetr.TrackEvent("matchmaker/received_error", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void OnChatHistoryReset(string chatId, string reason)
	{
		var props = new Dictionary<string, object>();
		props.Add("chatId", chatId);
		props.Add("reason", reason);
		Appmetr.Unity.AppMetr.TrackEvent("chat/history_reset", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void OnNewsAction(string action, string newsId, long createdAt = 0)
	{
		var props = new Dictionary<string, object>();
		props.Add("action", action);
		props.Add("news_ID", newsId);
		props.Add("locale", Localization.Language);
		// createdAt is a server timestamp. Zero (the default) or a negative value leaves out
		// release_date; otherwise ServerTimeUtils converts it and it is formatted as yyyy-MM-dd.
		if(createdAt > 0)
		{
			DateTime dt = ServerTimeUtils.GetDateTimeFromTimestamp(createdAt);
			props.Add("release_date", dt.ToString("yyyy-MM-dd"));
		}

		Appmetr.Unity.AppMetr.TrackEvent("inbox/page_action", props);
	}

	/// <summary>
	/// Not conditional: runs in every build and sends one level-up to AppMetr, Firebase, Facebook
	/// and AppsFlyer. Level 3 marks the tutorial start and level 5 its completion. Every level also
	/// logs Firebase LevelUp and the Facebook achieved-level event.
	/// </summary>
	public static void TrackLevel(int value)
	{
        Appmetr.Unity.AppMetr.TrackLevel(value);

        if (value == 3)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.TutorialBegin, null);
        }

        if (value == TutorialFinishLevel)
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.TutorialComplete, null);
        }

        FirebaseAnalytics.LogEvent(FirebaseAnalytics.Event.LevelUp, new Dictionary<string, object>
        {
            {FirebaseAnalytics.Param.Level, value}
        });

        FacebookAnaliticUtils.LogAchievedLevelEvent(value);

        if (value == TutorialFinishLevel)
        {
            FacebookAnaliticUtils.LogCompletedTutorialEvent();
        }

        // The same string dictionary, holding the level as text, is used for both milestone
        // events. Levels other than 3 and 5 send nothing to AppsFlyer.
        Dictionary<string, string> afProps = new Dictionary<string, string>();
        afProps["value"] = value.ToString();
        if (value == 3)
        {
            AppsFlyer.trackRichEvent("level_reached_3", afProps);
        }

        if(value == TutorialFinishLevel)
        {
            AppsFlyer.trackRichEvent("level_reached_5", afProps);
        }
    }

	/// <summary>
	/// Identifies the user and then sends the session again so it is tied to the new id; before
	/// Begin, TrackSession still does nothing.
	/// </summary>
	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void Identify(string id)
	{
		Appmetr.Unity.AppMetr.Identify(id);
		TrackSession();
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	private static void TrackSession()
	{
		if (!_isStarted)
			return;

        // Launch source and network type are read fresh on each call, so a resume can report a
        // different source or network than the launch did.
        var props = new Dictionary<string, object>
        {
            { LaunchSourceKey, GetAppLaunchSource() },
            { LaunchNetworkType, PlatformManagement.CurrentDevice.NetworkType }
        };

        var attachProperties = new Dictionary<string, object>();

        // The store is sent both as a session property and as a user property attached before the
        // session is tracked. Its value is fixed here, not detected.
        props.Add(StoreKey, "GooglePlay");
        attachProperties.Add(StoreKey, "GooglePlay");
        Appmetr.Unity.AppMetr.AttachProperties(attachProperties);
		Appmetr.Unity.AppMetr.TrackSession(props);        
	}

    /// <summary>
    /// Maps the platform launch source to the session's source string. A push with category news
    /// gives push/news, and a push without a category gives push. Sources not listed fall back to
    /// default.
    /// </summary>
    private static string GetAppLaunchSource()
    {
        switch (PlatformManagement.GetLaunchSource())
        {
            case PlatformManagement.LaunchSource.FromPush:
                var category = PlatformManagement.GetLaunchPushParam("category");
                return !string.IsNullOrEmpty(category) ? String.Format("push/{0}", category) : LaunchTypePushKey;
            case PlatformManagement.LaunchSource.FromLocalPush:
                return "localPush";
            case PlatformManagement.LaunchSource.FromUri:
                return "uri";
            case PlatformManagement.LaunchSource.FromShortcut:
                return "shortcut";
            default:
                return LaunchTypeDefaultKey;
        }
    }

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void UpdateUserState()
	{
		// Skips sending before Begin or while the player has no id; the nickname is added only
		// when it is non-empty.
		if (!_isStarted)
			return;
		if (string.IsNullOrEmpty(Player.id))
			return;

		var state = new Dictionary<string, object> 
		{
			{"serverId", Player.id}
		};
		if (!string.IsNullOrEmpty(Player.name))
		state.Add("nickname", Player.name);
		// Any exception from TrackState is caught here and not rethrown, so callers never see it.
		try
		{
			Appmetr.Unity.AppMetr.TrackState(state);
		}
		catch (Exception ex)
		{
			if (ex.InnerException != null)
			{
			}
		}
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackMechSwitch(MechFullInfo mech)
	{
		// A null mech sends nothing. Otherwise the event is named by the mech_switch source
		// constant.
		if(mech == null)
		{
			return;
		}

		var props = new Dictionary<string, object>();
		props.Add("type", mech.TypeId);
		props.Add("level", mech.Level);

		Appmetr.Unity.AppMetr.TrackEvent(MechSwitchSource, props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void WorkshopLogin()
	{
		// Sends an event with an empty property set; QuestsLogin below does the same.
		var props = new Dictionary<string, object>();
		Appmetr.Unity.AppMetr.TrackEvent("workshop_click", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void QuestsLogin()
	{
		var props = new Dictionary<string, object>();
		Appmetr.Unity.AppMetr.TrackEvent("quests_click", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackSquadInvite(string source, InvitationStatus status)
	{
		// Uses indexer assignment, so no key can collide, and the status is sent as the enum
		// member name.
		Dictionary<string, object> props = new Dictionary<string, object>();
		props[LaunchSourceKey] = source;
		props["status"] = status.ToString();

		Appmetr.Unity.AppMetr.TrackEvent("squads/squad_invite", props);
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackBenchmark (
		string testName,
		string subTestName,
		float averageFps,
		float minFps,
		float smoothness,
		int frames,
		int averageMem,
		int maxMem,
        int lags,
        float averageLagDuration,
        float maxLagDuration
	) {
		// testName becomes the event name itself, not a property. The GPU string, master quality
		// and build id are appended to every benchmark event.
		Dictionary<string, object> props = new Dictionary<string, object>();

		props["subTestName"] = subTestName;
		props["averageFps"] = averageFps;
		props["minFps"] = minFps;
		props["smoothness"] = smoothness;
		props["frames"] = frames;
		props["averageMemory"] = averageMem;
		props["maxMemory"] = maxMem;
        props["lags"] = lags;
        props["aveLagDuration"] = averageLagDuration;
        props["maxLagDuration"] = maxLagDuration;
        props["graphicsDeviceName"] = QualityMapperUtils.GetQualityMapperGpuHDString();
        props["masterQuality"] = ApplicationContext.QualityService.GetCurrentMasterQuality().Name;
        props["buildID"] = Game.Diagnostics.NativeUtils.GetBuildId();

        Appmetr.Unity.AppMetr.TrackEvent(testName, props);
	}

	/// <summary>
	/// With several Conditional attributes, the call is kept when any one of APPMETR_ENABLED,
	/// CHEATS_ENABLED or DEVELOPMENT_BUILD is defined.
	/// </summary>
	[System.Diagnostics.Conditional("APPMETR_ENABLED"), System.Diagnostics.Conditional("CHEATS_ENABLED"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void TrackLoadingTime(Dictionary<string, object> loadingTimes)
	{
        // Writes into the caller's dictionary with Add. A dictionary that already holds
        // masterQuality or buildID, or one passed in twice, throws ArgumentException.
        loadingTimes.Add("masterQuality", ApplicationContext.QualityService.GetCurrentMasterQuality().Name);
        loadingTimes.Add("buildID", Game.Diagnostics.NativeUtils.GetBuildId());
        Appmetr.Unity.AppMetr.TrackEvent("loading_time", loadingTimes);
	}

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackStarterPackClick(string type)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props["type"] = type;
        Appmetr.Unity.AppMetr.TrackEvent("starterpack_click", props);
    }

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackWeaponStats( NetMatchLogger.WeaponDamageInfo[] weaponInfos, BattleMechs.Client.Api.V1.Matchmaking2.GameMode gameMode, MatchMakingType mmType, BattleMechs.Client.Api.V1.Matchmaking2.GameType gameType, string buffs )
	{
        // Sends one event per weapon entry; an empty array sends nothing.
        Dictionary<string, object> props = new Dictionary<string, object>();
        for(int i=0; i<weaponInfos.Length; i++)
        {
            // One dictionary is cleared on each pass so keys from the previous weapon, notably
            // battle_buffs, don't carry over.
            props.Clear();

            NetMatchLogger.WeaponDamageInfo weaponInfo = weaponInfos[i]; ;

            props[ "weapon_name" ] = weaponInfo.weaponName;
            // RoundDamage coarsens the damage before it is sent.
            props[ "weapon_damage" ] = RoundDamage( weaponInfo.damage );
            props[ "mech_name" ] = weaponInfo.mechName;
            // Level and rank are joined as level_rank; for example level 3 with rank 2 gives 3_2.
            props[ "weapon_level" ] = String.Format( "{0}_{1}", weaponInfo.weaponLevel, weaponInfo.weaponRank );
            props[ "mech_level" ] = String.Format( "{0}_{1}", weaponInfo.mechLevel, weaponInfo.mechRank );
            props[ "game_mode" ] = gameMode;
            props[ "hangar_set" ] = weaponInfo.presetIndex;
            // -1 when DeathTime is null; otherwise the time between spawn and death.
            props[ "usage_time" ] = weaponInfo.DeathTime == null ? -1f : weaponInfo.DeathTime - weaponInfo.SpawnTime;

            // Duel takes precedence, so a duel in a custom game still reports duel_weapon_spawn.
            // Other custom games report skirmish_weapon_spawn, and everything else reports
            // weapon_spawn.
            string eventName = "weapon_spawn";
            if (mmType == MatchMakingType.Duel)
            {
                eventName = "duel_weapon_spawn";
            }
            else if (gameType == BattleMechs.Client.Api.V1.Matchmaking2.GameType.BM_GT_CUSTOM)
            {
                eventName = "skirmish_weapon_spawn";
            }

            // battle_buffs is added only when buffs is non-empty.
            if (!buffs.IsNullOrEmpty())
            {
                props["battle_buffs"] = buffs;
            }

            Appmetr.Unity.AppMetr.TrackEvent(eventName, props);
        }
	}

	[System.Diagnostics.Conditional("APPMETR_ENABLED")]
	public static void TrackRateUsChoice(string option, string reason)
	{
		var props = new Dictionary<string, object>();
		props.Add("option", option);
		// The reason argument is stored under the key case, as in TrackPushRequestWindow.
		props.Add("case", reason);
		Appmetr.Unity.AppMetr.TrackEvent("rate_us_show", props);
	}

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackProfileClick(bool isMyProfile, string source)
    {
        var props = new Dictionary<string, object>();
        props.Add("profile", isMyProfile ? "self_profile" : "another_profile");
        props.Add(LaunchSourceKey, source);
        Appmetr.Unity.AppMetr.TrackEvent("profile_click", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackPushRequestWindow(string option, string reason, string type)
    {
        var props = new Dictionary<string, object>();
        props.Add("option", option);
        props.Add("case", reason);
        props.Add("type", type);
        Appmetr.Unity.AppMetr.TrackEvent("push_request_window", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackFestivalSocialClick(string source, string analyticsKey, string type)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add(LaunchSourceKey, source);
        props.Add("type", type);


        // The event name is built from analyticsKey, so each festival reports under its own
        // prefix; for example the key fest gives fest/social_click.
        string actionName = string.Format("{0}/social_click", analyticsKey);
        Appmetr.Unity.AppMetr.TrackEvent(actionName, props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackFestivalAnnouncementPopupShow(string type, string analyticsKey)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        // The type argument is sent under the source key, not under a type key.
        props.Add(LaunchSourceKey, type);

        string actionName = string.Format("{0}/announce_popup_show", analyticsKey);
        Appmetr.Unity.AppMetr.TrackEvent(actionName, props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void AttachConversionData(string conversionData)
    {
        if (string.IsNullOrEmpty(conversionData))
        {
            return;
        }

        // The as cast gives null when the parsed top-level value isn't an object. Such input, or
        // an empty object, is reported as appsflyer/parse_error, and nothing is attached.
        Dictionary<string, object> props = Json.Deserialize(conversionData) as Dictionary<string, object>;
        if(props == null || props.Count == 0)
        {
            var propsEx = new Dictionary<string, object>();
            propsEx.Add(LaunchSourceKey, "conversion");
            Appmetr.Unity.AppMetr.TrackEvent("appsflyer/parse_error", propsEx);
            return;
        }

        // Only whitelisted, non-null keys are attached, and nothing at all if filtering empties
        // the dictionary.
        if (FilterProperties(props))
        {
            Appmetr.Unity.AppMetr.AttachProperties(props);
        }
    }

    /// <summary>
    /// Works on the caller's dictionary: FilterProperties removes keys from it and the campaign key
    /// is renamed in place, so the caller sees the changed contents. An empty dictionary, or one
    /// with no whitelisted keys, is ignored.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void AttachAttributionData(Dictionary<string, object> props)
    {
        if (props.Count <= 0 || !FilterProperties(props))
        {
            return;
        }

        // The campaign value moves to AppsFlyerRetargetingCampaignKey; for example {media_source:
        // a, campaign: b} is attached as media_source a plus the retargeting key with b.
        if (props.ContainsKey(AppsFlyerCampaignKey))
        {
            object value = props[AppsFlyerCampaignKey];
            props.Remove(AppsFlyerCampaignKey);
            props.Add(AppsFlyerRetargetingCampaignKey, value);
        }

        Appmetr.Unity.AppMetr.AttachProperties(props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackMmLifecycle(string mmType, string method, string arg = "")
    {
        var props = new Dictionary<string, object>();
        props.Add("method", method);
        // arg is left out when empty, so the default argument sends only method and mmType.
        if (!string.IsNullOrEmpty(arg))
        {
            props.Add("arg", arg);
        }

        props.Add("mmType", mmType);

        Appmetr.Unity.AppMetr.TrackEvent("matchmaker/lifecycle", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackFacebookSharePost(string postType)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add(LaunchSourceKey, postType);

        Appmetr.Unity.AppMetr.TrackEvent("facebook/postShare", props);
        // Besides the event, marks the user with the FB_post_sharing property.
        AttachFbShareProperty();
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackFacebookRequestForShare(string postType, string result)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add(LaunchSourceKey, postType);
        props.Add("result", result);

        Appmetr.Unity.AppMetr.TrackEvent("facebook/shareRequest", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackInstallByFbPost(string source)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add(LaunchSourceKey, source);

        Appmetr.Unity.AppMetr.TrackEvent("facebook/facebookInstall", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void AttachFbShareProperty()
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("FB_post_sharing", true);

        Appmetr.Unity.AppMetr.AttachProperties(props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void DiagnosticPostCombatNoPlayerScoreInMatchResults(string matchId)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("matchId", matchId);

        Appmetr.Unity.AppMetr.TrackEvent("postcombat/noPlayerScoreInResults", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackPeerStatusChanged(ExitGames.Client.Photon.StatusCode statusCode)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("statusCode", statusCode.ToString());

        Appmetr.Unity.AppMetr.TrackEvent("debug/peer_manager/state_change", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackCacheOnDiskMD5CheckFailed(string cacheKey)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("key", cacheKey);

        Appmetr.Unity.AppMetr.TrackEvent("diagnostic/cacheondisk/md5_check_failed", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackBalanceLoadFailed(string responceError)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("responceError", responceError);

        Appmetr.Unity.AppMetr.TrackEvent("diagnostic/balance/load_failed", props);
    }

    /// <summary>
    /// Shares the diagnostic/balance/load_failed event name with TrackBalanceLoadFailed; the two
    /// are told apart by their property key, version or responceError.
    /// </summary>
    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackBalanceLoadByVersionFailed(string requestedVersion)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("version", requestedVersion);

        Appmetr.Unity.AppMetr.TrackEvent("diagnostic/balance/load_failed", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void TrackVideoAdIntegrationFail(VideoAdInGame placement, ShowResult errorCode)
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        // The result is fixed as fail/integration; placement and ad result are sent as enum names.
        props.Add("result", "fail/integration");
        props.Add("placementId", placement.ToString());
        props.Add("errorCode", errorCode.ToString());

        Appmetr.Unity.AppMetr.TrackEvent("video_ads/show", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    internal static void TrackResolutionChange(Resolution _selectedResolution, bool _selectedFullscreen, Resolution _originalResolution, bool _originalFullscreen)
    {
        // Settings are formatted as mode:widthxheight, for example fullscreen:1920x1080 or
        // window:1280x720.
        string newSettingsLine = string.Format(
            "{0}:{1}x{2}",
            _selectedFullscreen ? "fullscreen" : "window",
            _selectedResolution.width,
            _selectedResolution.height
        );
        string oldSettingsLine = string.Format(
            "{0}:{1}x{2}",
            _originalFullscreen ? "fullscreen" : "window",
            _originalResolution.width,
            _originalResolution.height
        );

        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("previous_settings", oldSettingsLine);
        props.Add("new_settings", newSettingsLine);

        // Picks the display with the largest sum of squared width and height. For example
        // 2560x1440 gives 8,627,200 and 1920x1080 gives 4,852,800, so the first wins. A tie keeps
        // the earlier display, and with no displays screen_resolution is left out.
        if (Display.displays != null && Display.displays.Length > 0)
        {
            Display display = Display.displays[0];
            for (int i = 1, count = Display.displays.Length; i < count; ++i)
            {
                Display candidate = Display.displays[i];
                int candidateResolution = candidate.systemHeight * candidate.systemHeight + candidate.systemWidth * candidate.systemWidth;
                int displayResolution = display.systemHeight * display.systemHeight + display.systemWidth * display.systemWidth;

                if (candidateResolution <= displayResolution)
                    continue;

                display = candidate;
            }

            string screenResolutionLine = string.Format(
                "{0}x{1}",
                display.systemWidth,
                display.systemHeight
            );
            props.Add("screen_resolution", screenResolutionLine);
        }

        Appmetr.Unity.AppMetr.TrackEvent("steam/display_settings_change", props);
    }

    [System.Diagnostics.Conditional("APPMETR_ENABLED")]
    public static void Flush()
    {
        Appmetr.Unity.AppMetr.Flush();
    }

    /// <summary>
    /// Appends match performance stats from the dynamic quality switcher and the quality service to
    /// the given dictionary using Add, so none of these keys may already be present.
    /// </summary>
    protected static void AddMatchFinishedStats(Dictionary<string, object> props)
    {
        var dynamicQualitySwitcher = ApplicationContext.DynamicQualitySwitcher;

        props.Add("qualityDegradeCount", dynamicQualitySwitcher.MaxDegradeCount);
        props.Add("initialQualityIndex", ApplicationContext.QualityService.GetCurrentMasterQuality().QualityIndex);
        props.Add("masterQuality", ApplicationContext.QualityService.GetCurrentMasterQuality().Name);
        props.Add("averageFPSInMatch", dynamicQualitySwitcher.GetAverageFPS());
        props.Add("graphicsDeviceName", QualityMapperUtils.GetQualityMapperGpuHDString());
        props.Add("AverageMemUsed", dynamicQualitySwitcher.GetAverageMemUsed());
        props.Add("MaxMemUsed", dynamicQualitySwitcher.GetMaxMemUsed());
        props.Add("LagsCount", dynamicQualitySwitcher.GetLagsCount());
        props.Add("MaxLagDuration", dynamicQualitySwitcher.GetMaxLagDuration());
        props.Add("AvgLagDuration", dynamicQualitySwitcher.GetAvgLagDuration());
        // Estimated as count times average; for example 4 lags averaging 0.25 give 1.0.
        props.Add("SumLagsDuration", dynamicQualitySwitcher.GetLagsCount() * dynamicQualitySwitcher.GetAvgLagDuration());

        // Leaked atlas names are joined with no separator, and their sizes are summed as a float.
        List<Texture2D> leakedAtlasTextures = Game.Diagnostics.Utils.GetLeakedAtlassesInMatch();
        float sum = 0;
        string leakedAtlasses = string.Empty;
        leakedAtlasTextures.ForEach((Texture2D t) => {
            leakedAtlasses += Game.Diagnostics.Utils.ShrinkAtlasTextureName(t);
            sum += Game.Diagnostics.Utils.CalcTexSize(t);
        });

        props.Add("AtlassesLeakedMem", sum);
        props.Add("AtlassesLeakedNames", leakedAtlasses);

        string buildId = Game.Diagnostics.NativeUtils.GetBuildId();
        if (!String.IsNullOrEmpty(buildId))
        {
            props.Add("buildId", buildId);
        }
    }

    /// <summary>
    /// Removes, in place, each entry whose value is null or the string "null" or whose key isn't
    /// whitelisted, then returns whether anything remains. For example {media_source: x, foo: 1,
    /// campaign: null} becomes {media_source: x} and returns true.
    /// </summary>
    protected static bool FilterProperties(Dictionary<string, object> props)
    {
        // Keys are gathered first and removed afterwards, because changing a Dictionary while
        // enumerating it throws InvalidOperationException.
        List<string> keysToRemove = new List<string>(props.Count);
        foreach(var prop in props)
        {
            // Equals("null") is true only for a string value null; values of other types compare
            // false.
            if(prop.Value == null || prop.Value.Equals("null") || !_attachPropertiesWhiteList.Contains(prop.Key))
            {
                keysToRemove.Add(prop.Key);
            }
        }

        foreach(string key in keysToRemove)
        {
            props.Remove(key);
        }

        return props.Count > 0;
    }

    /// <summary>
    /// Zero and negative damage are returned unchanged. Above 100 the base-10 log is lowered by 2
    /// before the rounding step is chosen: 347 gives log 2.54, then 0.54, step 10, result 350; 1234
    /// gives log 3.09, then 1.09, step 100, result 1200.
    /// </summary>
    private static double RoundDamage(float damage)
    {
        if (damage <= 0)
        {
            return damage;
        }

        double logWeight = Math.Log10( damage );

        if( logWeight > 2 )
        {
            logWeight -= 2;
        }

        double roundWeight = Math.Pow( 10, Math.Ceiling( logWeight ) );
        // Math.Round rounds midpoints to even by default; for example 325 gives 32.5 steps of ten,
        // which rounds to 32, so the result is 320.
        double roundDamage = Math.Round( damage / roundWeight ) * roundWeight;

        return roundDamage;
    }

    /// <summary>
    /// Takes a snapshot of match and Photon state for the network_match events. Duration is -1
    /// until the match has a start time. With a start of 1000 and now 1130 (Unix seconds) it gives
    /// 130 seconds and 2 minutes, as integer division truncates.
    /// </summary>
    protected static Dictionary<string, object> CreateNetworkMatchProps(INetworkMatch match)
	{
		long matchDurationInSeconds = -1;
		long matchDurationInMinutes = -1;
		if (match.matchStartedLocalTime > 0)
		{
            long nowTime = DateTimeConverter.ConvertToUnixTime(DateTime.UtcNow);
			matchDurationInSeconds = nowTime - match.matchStartedLocalTime;
			matchDurationInMinutes = matchDurationInSeconds / 60;
		}

		var props = new Dictionary<string, object>();
		props.Add("matchId", match.MatchId);
		props.Add("matchLocationName", match.locationName);
		props.Add("matchServerAddress", match.serverAddress);
		props.Add("matchState", match.matchState.ToString("G"));
		props.Add("matchStartLocalTime", match.matchStartedLocalTime);
		props.Add("matchIsConnected", match.isConnected);
		props.Add("matchDurationInSeconds", matchDurationInSeconds);
		props.Add("matchDurationInMinutes", matchDurationInMinutes);
		props.Add("pnConnectionState", PhotonNetwork.connectionState.ToString("G"));
		props.Add("pnConnectionStateDetailed", PhotonNetwork.connectionStateDetailed.ToString("G"));
		props.Add("pnServerAddress", PhotonNetwork.ServerAddress);
        props.Add("pnIsMasterClient", PhotonNetwork.isMasterClient);
        props.Add("pnPing", PhotonNetwork.GetPing());
        props.Add("AveragePing", match.MatchStats.AveragePing);
        props.Add("MinPing", match.MatchStats.MinPing);
        props.Add("MaxPing", match.MatchStats.MaxPing);
		// playerCount is included only when Photon has a networking peer with a current room.
		var networkingPeer = PhotonNetwork.networkingPeer;
		if( networkingPeer != null)
		{
			var room = networkingPeer.mCurrentGame;
			if( room != null )
			{
				props.Add("playerCount", room.playerCount);
			}
		}
		return props;
	}

	/// <summary>
	/// Decodes the receipt from base64 and takes the token after purchase-info. It decodes that
	/// token from base64 too and returns the token after transaction-id. A missing key gives
	/// string.Empty, and invalid base64 at either step throws FormatException.
	/// </summary>
	protected static string ParseRecieptForTransactionId(string reciept)
	{
		string parsedReceip = EncodeBase64ToString(reciept);
		string payloadJson = GetValueForKeyWord(parsedReceip, "purchase-info");

		parsedReceip = EncodeBase64ToString(payloadJson);
		string transactionId = GetValueForKeyWord(parsedReceip, "transaction-id");

		return transactionId;
	}

	/// <summary>
	/// Decodes base64 input into UTF-8 text. It throws FormatException when the input isn't valid
	/// base64 and ArgumentNullException on null.
	/// </summary>
	protected static string EncodeBase64ToString(string encoded)
	{
		byte[] toDecodeByte = Convert.FromBase64String(encoded);
		string result = System.Text.Encoding.UTF8.GetString(toDecodeByte);
		return result;
	}

	/// <summary>
	/// Splits on spaces, semicolons, quotes, newlines and tabs and drops empty pieces. It returns
	/// the token two places after the first exact match of key, skipping the separator token
	/// between them. For "purchase-info" = "abc"; the tokens are purchase-info, = and abc, so abc
	/// is returned. An absent key, or one among the last two tokens, gives string.Empty.
	/// </summary>
	protected static string GetValueForKeyWord(string input, string key)
	{
		string[] split = input.Split(new char[] { ' ', ';', '"', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < split.Length; i++)
		{
			if (split[i] == key && i + 2 < split.Length)
			{
				return split[i + 2];
			}
		}

		return string.Empty;
	}
}
