/*
 * Integrates the Helpshift support SDK once the player is loaded and the server settings select
 * it. Initialisation installs the SDK, logs the player in, sets the language and registers the
 * push token; after that the service opens FAQs or conversations on request. A show request first
 * fetches support metadata from the REST API, and the stored show method and callbacks run when
 * that request completes, whether it succeeds or fails. State shared across calls includes the
 * pending request holder, extra tags consumed by the next config, and a stored player name that
 * decides whether the name is sent again.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Support;
using BattleMechs.Client.Message;
using Game.Diagnostics;
using Game.Localization;
using Game.Mail;
using Scripts.Utils;
using UI.Utils;
using UnityEngine;
using Extensions = Scripts.Utils.Extensions;

namespace Game.Core
{
    public class HelpshiftService : Service, IMailSubscriber<HelpshiftStatusMailMessage>, IMailSubscriber<PushIdAcquiredMailMessage>
    {
        public const string ServerHelpdeskKey = "Helpshift";

        private const string ListenerGameobjectName = "HelpshiftEventListener";
        private const string EnableContactUsSettingsKey = "enableContactUs";
        private const string NotFirstTicketPlayerPrefsKey = "HelpshiftRequestOnceCreated";
        private const string MinSupportedOSVersion = "8.0";

        private GameObject _helpshiftEventListenerGameObject;

        private Holder _metaHolder;
        private Action _onMetaRetrieved;
        private Action<Dictionary<string, object>> _sdkShowMethod;
        private string[] _additionalTags;
        private bool _isInited;
        private bool _isBanned;

        /// <summary>
        /// Player name saved in PlayerPrefs when a conversation starts. It is null until then, so
        /// Login sends the name until a conversation has been started under it.
        /// </summary>
        private static string TicketCreatedForName
        {
            get
            {
                return PlayerPrefs.HasKey(NotFirstTicketPlayerPrefsKey) ? PlayerPrefs.GetString(NotFirstTicketPlayerPrefsKey) : null;
            }
            set
            {
                PlayerPrefs.SetString(NotFirstTicketPlayerPrefsKey, value);
            }
        }

        public override void Begin()
        {
            // If the player isn't loaded yet, initialisation waits for the player loaded event,
            // which End unsubscribes.
            if (Player.isLoaded)
                InitializeHelpshift();
            else
                Player.playerLoadedEvent += InitializeHelpshift;

			// PushIdAcquiredMailMessage is subscribed only inside InitializeHelpshift, so token
			// registration runs only on an installed SDK.
			MailMessenger.Subscribe<HelpshiftStatusMailMessage>(this);
		}

        public override void End()
        {
			MailMessenger.Unsubscribe<HelpshiftStatusMailMessage>(this);
            MailMessenger.Unsubscribe<PushIdAcquiredMailMessage>(this);
            Player.playerLoadedEvent -= InitializeHelpshift;
            // Clears the pending metadata request and the stored callbacks so nothing from a show
            // request outlives the service.
            _metaHolder.SafeRelease();
            _metaHolder = null;
            _onMetaRetrieved = null;
            _sdkShowMethod = null;
            // Logout happens only when Helpshift was initialised and the SDK instance exists.
            if (_isInited)
            {
                var instance = Helpshift.HelpshiftSdk.getInstance();
                if (instance != null)                
                    instance.logout();
            }
            UnityEngine.Object.Destroy(_helpshiftEventListenerGameObject);
        }

        /// <summary>
        /// Sets the banned flag, which IsAvailable reads through MenuContext.HelpshiftService when
        /// server custom params are missing. It then logs in again on an already initialised SDK,
        /// or initialises it now.
        /// </summary>
        public void InitializeForBanned()
        {
            _isBanned = true;
			if (_isInited)
				Login(Helpshift.HelpshiftSdk.getInstance());
			else
				InitializeHelpshift();
        }

        private void InitializeHelpshift()
        {
            // Runs once. A failed availability check leaves _isInited false, so a later call, such
            // as from InitializeForBanned, can retry.
            if (_isInited)
                return;

            if (!IsAvailable())
                return;

            // Creates the listener GameObject with a HelpshiftEventListener component; End
            // destroys it.
            _helpshiftEventListenerGameObject = new GameObject(ListenerGameobjectName, typeof(HelpshiftEventListener));
            var helpshift = Helpshift.HelpshiftSdk.getInstance();
            helpshift.install();
            Login(helpshift);
            helpshift.setSDKLanguage(GetLanguageCode());

            HelpshiftPatch.Initialize();
            RegisterPushNotifications();
            MailMessenger.Subscribe<PushIdAcquiredMailMessage>(this);
            helpshift.registerDelegates();
            _isInited = true;
        }

        private void Login(Helpshift.HelpshiftSdk helpshift)
        {
            helpshift.setUserIdentifier(Player.id);
            helpshift.login(Player.id, string.Empty, string.Empty);
            // The name is sent only when it differs from the one recorded at the last conversation
            // start, so a renamed player's name is pushed again.
            if (TicketCreatedForName != Player.name)
                helpshift.setNameAndEmail(Player.name, null);
        }

        private void RegisterPushNotifications()
        {
            var pushId = MenuContext.PushService.Token;
            // Without a token nothing is registered; the PushIdAcquiredMailMessage handler calls
            // this again once a token arrives.
            if (string.IsNullOrEmpty(pushId))
                return;

            Helpshift.HelpshiftSdk.getInstance().registerDeviceToken(pushId);
        }

        /// <summary>
        /// Static check used before SDK actions. It needs the MenuContext service and an OS version
        /// of at least 8.0, plus either server params naming Helpshift as the helpdesk or, when
        /// there are no params, the banned flag.
        /// </summary>
        public static bool IsAvailable()
        {
            if (MenuContext.HelpshiftService == null) return false;

            if (!NativeUtils.IsOSVersionGreaterOrEqual(MinSupportedOSVersion)) return false;

            if (Player.serverCustomParamsData == null) return MenuContext.HelpshiftService._isBanned;

            return (Player.serverCustomParamsData.helpdesk == ServerHelpdeskKey);
        }

        public int GetNotificationCount(bool sendRequest)
        {
            // Returns 0 until the SDK is initialised and available. With sendRequest the SDK is
            // first called with true, but the returned count always comes from the call with
            // false.
            if (!IsAvailable() || !_isInited)
                return 0;

            var helpshift = Helpshift.HelpshiftSdk.getInstance();

            if (sendRequest)
                helpshift.getNotificationCount(true);

            return helpshift.getNotificationCount(false);
        }
        public Holder LoadMetaAndShowFaq(Action onFinished, string[] additionalTags = null)
        {
            return PrepareAndMakeRequest(ShowFaq, onFinished, additionalTags);
        }

        public Holder LoadMetaAndShowConversation(Action onFinished, string[] additionalTags)
        {
            return PrepareAndMakeRequest(ShowConversation, onFinished, additionalTags);
        }

        private Holder PrepareAndMakeRequest(Action<Dictionary<string, object>> sdkShowMethod, Action onFinished, string[] additionalTags)
        {
            // Only one metadata request runs at a time: while _metaHolder is set, further show
            // requests return null and are dropped.
            if (_metaHolder != null || !IsAvailable())
                return null;

            _additionalTags = additionalTags;
            _onMetaRetrieved = onFinished;
            // Callbacks and tags are stored before the request because its result handlers read
            // them.
            _sdkShowMethod = sdkShowMethod;
            
            _metaHolder = RestApiClient.PlayerResource.RequestSupportMeta(OnRetrievingMetaSuccess, OnFailedRetrievingMeta);

            return _metaHolder;
        }

        /// <summary>
        /// Skips the REST request and shows a conversation with support info the caller already
        /// has; the tags still pass through MakeConfig.
        /// </summary>
        public void ShowConversationWithMeta(PlayerSupportInfo playerSupportInfo, string[] additionalTags)
        {
            if (!IsAvailable())
                return;

            _additionalTags = additionalTags;

            var config = MakeConfig(playerSupportInfo);
            ShowConversation(config);
        }

        /// <summary>
        /// Clears the holder first so a new show request is accepted, then runs onFinished. It then
        /// opens the SDK screen chosen in PrepareAndMakeRequest, with a config built from the
        /// response info, or from null when there is no response.
        /// </summary>
        private void OnRetrievingMetaSuccess(GetPlayerSupportInfoResponse response)
        {
            _metaHolder = null;
            _onMetaRetrieved.SafeInvoke();
            var playerSupportInfo = response != null ? response.Info : null;
            var config = MakeConfig(playerSupportInfo);
            _sdkShowMethod.SafeInvoke(config);
        }

        /// <summary>
        /// A failed request takes the same path with a null response, so the chosen screen is still
        /// opened, built from null support info.
        /// </summary>
        private void OnFailedRetrievingMeta(int status, ResponseError code, ErrorMessage message)
        {
            OnRetrievingMetaSuccess(null);
        }

        private void ShowFaq(Dictionary<string, object> config)
        {
            Helpshift.HelpshiftSdk.getInstance().showFAQs(config);
        }

        private void ShowConversation(Dictionary<string, object> config)
        {
            Helpshift.HelpshiftSdk.getInstance().showConversation(config);
        }

        /// <summary>
        /// Builds the SDK config. Extractor tags plus any pending additional tags go under hs-tags
        /// in the custom metadata, and fixed display options are added after that.
        /// </summary>
        private Dictionary<string, object> MakeConfig(PlayerSupportInfo playerSupportInfo)
        {
            string[] tags;
            Dictionary<string, object> metaData;
            HelpshiftMetaExtractor.ExtractMeta(playerSupportInfo, out tags, out metaData);
            var tagsList = new List<string>(tags);
            // Additional tags are consumed here, so they apply to one config only. For example,
            // extractor tags [a] and additional tags [b] give hs-tags [a, b], and the next config
            // gets only the extractor tags.
            if (_additionalTags != null)
            {
                tagsList.AddRange(_additionalTags);
                _additionalTags = null;
            }
            metaData["hs-tags"] = tagsList;

            Dictionary<string, object> config = new Dictionary<string, object>
            {
                {"hs-custom-metadata", metaData}
            };

            // The contact button setting is added only when server custom params exist: always
            // when alwaysShowContactButton is set, otherwise after_viewing_faqs.
            if (Player.serverCustomParamsData != null)
            {
                string enableContactUsSettingsValue = Player.serverCustomParamsData.alwaysShowContactButton
                    ? "always"
                    : "after_viewing_faqs";
                config.Add(EnableContactUsSettingsKey, enableContactUsSettingsValue);
            }

            config.Add("showConversationResolutionQuestion", "no");
            config.Add("showSearchOnNewConversation", "yes");
            config.Add("gotoConversationAfterContactUs", "yes");

            // The config is pushed to the SDK here as well as returned. HelpshiftPatch receives
            // the extractor tags alone, not the merged list.
            Helpshift.HelpshiftSdk.getInstance().updateMetaData(config);

            HelpshiftPatch.SetMetadataForConversation(metaData, tags, config);

            return config;
        }

        /// <summary>
        /// Maps the game language to an SDK code: zh-cn becomes zh-Hans and zh-tw becomes zh-Hant.
        /// Any other code, including other zh variants such as zh-hk, passes through unchanged.
        /// </summary>
        private string GetLanguageCode()
        {
            string code = Localization.Localization.Language;

            if (code.StartsWith("zh"))
            {
                if (code == "zh-cn")
                    code = "zh-Hans";
                else if (code == "zh-tw")
                    code = "zh-Hant";
            }

            return code;
        }

        #region Listeners
        /// <summary>
        /// Recording the name when a conversation starts stops Login from sending the same name
        /// again later.
        /// </summary>
        public void MailReceived(HelpshiftStatusMailMessage message)
        {
			if (message.Status == HelpshiftStatusMailMessage.HelpshiftStatus.ConversationStarted)
			   TicketCreatedForName = Player.name;
		}

        public void MailReceived(PushIdAcquiredMailMessage message)
        {
            RegisterPushNotifications();
        }
        #endregion
    }
}
