using UnityEngine;
using System;
using Game.Core;
using Game.Mail;
using Game.Localization;
using Scripts.Utils;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using GameUI;
using static BattleMechs.Client.RestApiClient;

public class GCManager : Game.Core.Service, Game.Mail.IMailSubscriber<Game.Mail.PlayerGarageMessageUpdated>, Game.Mail.IMailSubscriber<Game.Mail.InternalMailMessage>, Game.Mail.IMailSubscriber<ScreenChangedMessage>
{
    #region Holders

    private Game.Core.Holder _holderFind;
    private Game.Core.Holder _holderLogin;

    #endregion

    public enum SocialState
    {
        Unknown,
        NotLogged,
        Linked,
        Conflict,
        Free,
    }

    const string _authenticatedSocialID = "AuthenticatedSocialID";
    const string _garageScreenName = "Garage(Clone)";
    const string _authenticateNeedKey = "SocialAuthNeed";
    const string _countCheckSocialStateKey = "CountCheckSocialState";

    const int _maxCheckSocialStateCount = 1;

    static bool _previouslyAuthenticated = false;
    static bool _authenticateFail = false;
    const string _authenticateErrorTag = "hangar/menu/button_GC_error_Android";

    public class SocialMailMessage : MailMessage
    {
        public SocialMailMessage()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(SocialMailMessage).ToString()))
        {
        }
    }

    public class SocialAuthenticateSuccessMessage : SocialMailMessage
    {
        public SocialAuthenticateSuccessMessage()
            : base()
        {
        }
    }

    public class SocialAuthenticateFailMessage : SocialMailMessage
    {
        public SocialAuthenticateFailMessage()
            : base()
        {
        }
    }

    public class SocialLogOutSuccessMessage : SocialMailMessage
    {
        public SocialLogOutSuccessMessage()
            : base()
        {
        }
    }

    public GCManager() : base()
    {
    }

    public override void Begin()
    {
        Game.Mail.MailMessenger.Subscribe<InternalMailMessage>(this);
        Game.Mail.MailMessenger.Subscribe<PlayerGarageMessageUpdated>(this);
        Game.Mail.MailMessenger.Subscribe<ScreenChangedMessage>(this);
    }

    public override void End()
    {
        Game.Mail.MailMessenger.Unsubscribe<InternalMailMessage>(this);
        Game.Mail.MailMessenger.Unsubscribe<PlayerGarageMessageUpdated>(this);
        Game.Mail.MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
        
        Game.Core.Holder.SafeRelease(ref _holderFind);
        Game.Core.Holder.SafeRelease(ref _holderLogin);
    }

    public void MailReceived(InternalMailMessage message)
    {
        if (message.NeedAuthorization)
        {
            PlayerPrefs.SetInt(_authenticateNeedKey, 1);
            PlayerPrefs.Save();

            if (MenuContext.CoreGameUI.UIRoot != null && 
                MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null) 
            {
                if (MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType != ScreensManager.Screens.Garage) 
                {
                    return;
                }

                MailMessenger.MarkMessageAsRead(message);
                PlayerPrefs.DeleteKey(_authenticateNeedKey);
                PlayerPrefs.Save();
                Authenticate(false);
            }
        }
    }

    public void MailReceived(ScreenChangedMessage message)
    {
        if (message.NewScreen.name.Equals(_garageScreenName) && PlayerPrefs.GetInt(_authenticateNeedKey, 0) == 1)
        {
            PlayerPrefs.DeleteKey(_authenticateNeedKey);
            PlayerPrefs.Save();
            Authenticate(false);
        }
    }

    static bool _firstCheck = true;
    static string _prevCheckedSocialId = string.Empty;

    public void MailReceived(PlayerGarageMessageUpdated message)
    {
        if (!string.IsNullOrEmpty(GetSavedSocialID) || !string.IsNullOrEmpty(Player.socialId))
        {
            if (_firstCheck)
            {
                Authenticate(false);
            }
        }
        _firstCheck = false;
    }

    public bool IsSocialAuthenticated()
    {
        bool result = Social.localUser != null && Social.localUser.authenticated;
        return result;
    }

    void OnAuthResult(bool success, bool force)
    {
        if(success == true)
        {
            ResetCountCheckSocialState();

            MailMessenger.AddMessageToInbox(new SocialAuthenticateSuccessMessage());
            _authenticateFail = false;
            AbstractResource.IdentityType = SocialName();
            AbstractResource.IdentityId   = Social.localUser.id;
            PlayerPrefs.SetString(_authenticatedSocialID, Social.localUser.id);
            PlayerPrefs.Save();

            CheckSocialState(CheckSocialStateResult);
        }
        else
        {
            if (force)
            {
                ShowErrorPopup();
                force = false;
            }
                
            _authenticateFail = true;
            MailMessenger.AddMessageToInbox(new SocialAuthenticateFailMessage());
        }
    }

    private static string GetSavedSocialID { get { return PlayerPrefs.GetString(_authenticatedSocialID, string.Empty); } }

    public void Authenticate(bool force)
    {
        if (IsSocialAuthenticated() == true)
        {
            return;
        }

        if (TryCheckSocialState() == false && force == false)
        {
            return;
        }

        IncrementCountCheckSocialState();

        Social.localUser.Authenticate((bool success) =>
        {
            OnAuthResult(success, force);
        });
    }

    public void LogOut()
    {
        (Social.Active as GooglePlayGames.PlayGamesPlatform).SignOut();

        AbstractResource.IdentityType = SocialName();
        AbstractResource.IdentityId = string.Empty;

        PlayerPrefs.DeleteKey(_authenticatedSocialID);
        PlayerPrefs.Save();

        _prevCheckedSocialId = string.Empty;
        CheckSocialState(CheckSocialStateResult);

        MailMessenger.AddMessageToInbox(new SocialLogOutSuccessMessage());

        BlockCountCheckState();
    }

    private void CheckSocialState(Action<SocialState, string> onResult)
    {
        if (onResult == null)
        {
            return;
        }

        Action checkSocial = () =>
        {
            if (_prevCheckedSocialId.Equals(Social.localUser.id))
            {
                return;
            }

            _prevCheckedSocialId = Social.localUser.id;

            if (Social.localUser.id == Player.socialId)
            {
                onResult(SocialState.Linked, Player.id);
                return;
            }

            _holderFind = RestApiClient.FriendResource.Find(
                new System.Collections.Generic.List<Identity>()
                    {
                        new Identity() { identityType = SocialName(), identityId = Social.localUser.id} 
                    },
                (Collection<Friend> fl) =>
                    {
                        if (fl == null || fl.Count <= 0)
                        {
                            if (string.IsNullOrEmpty(Player.socialId))
                            {
                                LinkSocialToId(Player.id, Social.localUser.id, SocialName(), 
                                    () =>
                                    {
                                        onResult(SocialState.Linked, Player.id);
                                    }, 
                                    (PlayerRequestFailInfo failReason) => 
                                    {
                                        if (failReason.reason == PlayerRequestFailReason.AlreadyAttached) 
                                        {
                                            // player already attached
                                            onResult(SocialState.Free, null);
                                        }
                                        else 
                                        {
                                            onResult(SocialState.Unknown, null);
                                        }
                                    });
                            }
                            else
                            {
                                onResult(SocialState.Free, null);
                            }
                            return;
                        }

                        if (fl[0].playerId == Player.id)
                        {
                            Player.SetPersistentString("SocialId", Social.localUser.id);
                            Player.SavePersistent();
                            onResult(SocialState.Linked, Player.id);
                        }
                        else
                        {
                            onResult(SocialState.Conflict, fl[0].playerId);
                        }
                        
                    }, 
                (int errCode, ResponseError err, ErrorMessage emsg) =>
                    {
                        onResult(SocialState.Unknown, null);
                    }
            );
        };

        if (IsSocialAuthenticated())
        {
            checkSocial();
        }
        else
        {
            onResult(SocialState.NotLogged, null);
        }
    }

    public void LinkSocialToId(string playerId, string socialId, string socialName, Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        AbstractResource.PlayerId = playerId;
        AbstractResource.IdentityType = socialName;
        AbstractResource.IdentityId = socialId;

        var eulaService = ApplicationContext.EulaService;
        Action<string, string> sloccess = (sessionId, serverPlayerId) => {
            Player.socialId = socialId;
            eulaService.Reset();
            Player.UpdateSave();
            Player.SetPersistentString("PlayerId", serverPlayerId);
            Player.SetPersistentString("SocialId", socialId);
            PlayerPrefs.Save();

            ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
			playerProperties.Add("playerId", serverPlayerId);
			PhotonNetwork.SetPlayerCustomProperties(playerProperties);

            #if APPMETR_ENABLED
            AnalyticsUtils.UpdateUserState();
            #endif

            onSuccess.SafeInvoke();
        };

        ErrorCallback eloccess = (errCode, err, emsg) => {
            Action retryAction = () => 
            {
                LinkSocialToId(playerId, socialId, socialName, onSuccess, onFail);
            };

            if (eulaService.ResolveMessage(err, emsg, retryAction))
            {
                return ;
            }

            onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, err, emsg));
        };

        _holderLogin = RestApiClient.SessionResource.Login(eulaService.EulaChecked, sloccess, eloccess);
    }

    public string SocialNameUI()
    {
        return "Play Games";
    }

    public static string SocialName()
    {
        if (Social.Active is UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform)
        {
            return "GameCenter";
        }
        else if (Social.Active is GooglePlayGames.PlayGamesPlatform)
        {
            return "Googleplay";
        }
        return string.Empty;
    }

    void CheckSocialStateResult(SocialState result, string conflictedPlayerId)
    {
        if (result != SocialState.Conflict)
        {
            return;
        }

        string social = Social.localUser.id;
        CreateReloadConfirmationDialog(social, conflictedPlayerId);
    }

    void CreateReloadConfirmationDialog(string gcId, string conflictedPlayerId)
    {
        Action continueGame = () => {};

        Action reloadGame = () => 
        {
            MenuContext.CoreGameUI.ShowLoadingSplash(true);

            Player.LoginById(
                conflictedPlayerId,
                gcId,
                () =>
                {
                    Player.isPlayerCreatedOnThisDevice = false;
                    MenuContext.PushService.Register(false);
                    Player.Reload();
                },
                (PlayerRequestFailInfo failedReason) =>
                {
                    var reason = failedReason.reason;
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    switch (reason)
                    {
                        case PlayerRequestFailReason.AccountSuspended:
                            AccountSuspendedPopup.Create(failedReason);
                            break;
                        case PlayerRequestFailReason.EulaNotAccepted:
                            // when eula not accepted, we won't get here
                            break;
                        default:
                            ErrorPopup.CreateNoConnection(Player.Reload);
                            break;
                    }
                });
        };

        GameCenterPopup.Create(continueGame, reloadGame, conflictedPlayerId);
    }

    void ShowErrorPopup()
    {
        if (string.IsNullOrEmpty(_authenticateErrorTag))
        {
            return;
        }

        ErrorPopup.Create(Localization.GetText(_authenticateErrorTag, false), null, string.Empty);
    }

    bool TryCheckSocialState()
    {
        int isDone = Int32.Parse(Player.GetPersistentString(_countCheckSocialStateKey, 0.ToString()));
        if (isDone >= _maxCheckSocialStateCount)
        {
            return false;
        }

        return true;
    }

    void IncrementCountCheckSocialState()
    {
        int isDone = Int32.Parse(Player.GetPersistentString(_countCheckSocialStateKey, 0.ToString()));
        ++isDone;
        Player.SetPersistentString(_countCheckSocialStateKey, isDone.ToString());
        Player.SavePersistent();
    }

    void ResetCountCheckSocialState()
    {
        Player.SetPersistentString(_countCheckSocialStateKey, 0.ToString());
        Player.SavePersistent();
    }

    public void BlockCountCheckState()
    {
        Player.SetPersistentString(_countCheckSocialStateKey, _maxCheckSocialStateCount.ToString());
        Player.SavePersistent();
    }
}
