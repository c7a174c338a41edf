/*
 * Keeps a squad of Facebook friends for a quest, lets the player fill its slots, and turns each
 * member's invite token into a Facebook id before the squad goes to the server. It also reacts to
 * mail about invitable friends, referral rewards and finished quests. Begin creates a fresh squad
 * and subscribes to the four mail types. End unsubscribes, releases any app request still pending
 * and stops the reward-batching coroutine. PrepareDreamSquad resolves ids either with one app
 * request for all tokens or with a chain of one request per member missing an id, and both paths
 * report through onFinish(bool).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Scripts.Utils;
using UnityEngine;
using BattleMechs.Client;
using BattleMechs.Client.Message;


public class DreamSquadService: Service, IMailSubscriber<FacebookInvitableFriendsUpdated>, IMailSubscriber<InvitedRewardMessage>
    , IMailSubscriber<InviterRewardMailMessage>, IMailSubscriber<QuestFinishedMailMessage> {
    /// <summary>
    /// Replaced with a new instance on every Begin, and read by every squad method below.
    /// </summary>
    public DreamSquad Squad { get; private set; }

    public override void Begin() {
        Squad = new DreamSquad();
        MailMessenger.Subscribe<FacebookInvitableFriendsUpdated>(this);
        MailMessenger.Subscribe<InvitedRewardMessage>(this);
        MailMessenger.Subscribe<InviterRewardMailMessage>(this);
        MailMessenger.Subscribe<QuestFinishedMailMessage>(this);
    }

    public override void End() {
        MailMessenger.Unsubscribe<FacebookInvitableFriendsUpdated>(this);
        MailMessenger.Unsubscribe<InvitedRewardMessage>(this);
        MailMessenger.Unsubscribe<InviterRewardMailMessage>(this);
        MailMessenger.Unsubscribe<QuestFinishedMailMessage>(this);
        // The holder of an app request still in flight is released here; the request callbacks
        // release it themselves when they finish.
        Holder.SafeRelease(ref _appRequestHolder);
        if (_waitForRewardMesssagesCoroutine != null)
            ApplicationContext.CoroutineRunner.Stop(_waitForRewardMesssagesCoroutine);
    }

    public void MailReceived(QuestFinishedMailMessage message) {
        if (MenuContext.QuestsManager.isDreamSquad(message.Quest)) {
            // The flag is written before the popup is shown, so on this device the announcement
            // appears after the first dream squad quest only.
            if (PlayerPrefs.GetInt(SpendPopupPref, 0) == 0) {
                PlayerPrefs.SetInt(SpendPopupPref, 1);
                ShowInfluenceAnouncePopup();
            }
        }
    }

    private void ShowInfluenceAnouncePopup() {
        var parameters = new GameUI.UniversalPopupParameters {
            CaptionText = Localization.GetText("fb/dream_squad_complete_header", false),
            MainText = Localization.GetText("fb/dream_squad_complete_text", false),
            HideButton = true,
            DialogType = GameUI.UniversalPopupParameters.PopupType.Default,
            Buttons = new[] {
                new GameUI.ButtonForPopupParameters {
                    Text = Localization.GetText("CLOSE", true)
                },
                new GameUI.ButtonForPopupParameters {
                    Text = Localization.GetText("mechsShop", true),
                    Decision = GameUI.ButtonDecisionColor.Good,
                    OnClick = () => {
                        // Opens the mech change screen in shop mode, with the currency parameter
                        // set to influence.
                        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(GameUI.ScreensManager.Screens.ChangeMech,
                            new Dictionary<string, string>{
                                {"Mode", GameUI.MechsSwitchUIScreenPart.Mode.Shop.ToString()},
                                {"Currency", Price.CurrencyType.INFLUENCE.TypeId}
                            }
                        );
                    }
                }
            }
        };
        var popup = GameUI.UniversalPopup.Create(parameters, InfluenceRobotsPopupPrefab);
        popup.ButtonsContainer.Spacing = 66f;
    }

    public void MailReceived(FacebookInvitableFriendsUpdated message) {
        // Squad.Apply receives only the invitable friends that IsNotInDreamSquad accepts, so
        // friends already in a slot are left out.
        Squad.Apply(MenuContext.FacebookViralService.GetInvitableFriends(IsNotInDreamSquad));
    }

    public void MailReceived(InvitedRewardMessage message) {
        GameUI.FbFriendGiftPopup.Create(message);
    }

    public void MailReceived(InviterRewardMailMessage message) {
        // Messages are queued and a single coroutine is started. Three messages mailed in one
        // frame therefore end up in one popup.
        MailMessenger.MarkMessageIsProcessed(message, true);
        _messages.Add(message);
        if (_waitForRewardMesssagesCoroutine == null)
            _waitForRewardMesssagesCoroutine = ApplicationContext.CoroutineRunner.Start(WaitForInviterRewardMessages());
    }

    /// <summary>
    /// Matches with == on FacebookUserInfo. An empty Members array gives true.
    /// </summary>
    public bool IsNotInDreamSquad(FacebookUserInfo candidate) {
        for (var i = 0; i < Squad.Members.Length; ++i)
            if (candidate == Squad.Members[i].FacebookInfo)
                return false;
        return true;
    }

    public void ShowDreamSquadScreen(QuestInfo questInfo, Action onError) {
        Squad.Apply(questInfo);
        // The quest is applied to the squad even when Facebook is not initialized or not logged
        // in; in that case onError runs instead of opening the screen.
        if (!FB.IsInitialized || !FB.IsLoggedIn)
            onError.SafeInvoke();
        else GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.DreamSquad, null);
    }

    public void ShowFriendPopup(int slotIndex) {
        GameUI.InvitableFriendsListPopup.Create(slotIndex);
    }

    /// <summary>
    /// Keeps each friend in at most one slot. For example, picking the friend from slot 2 for slot
    /// 0 first sets slot 2 to null, then puts the friend in slot 0.
    /// </summary>
    public void SelectFriend(int slotIndex, FacebookUserInfo friend) {
        if (!IsNotInDreamSquad(friend)) {
            var otherSlot = Squad.IndexByInfo(friend);
            if (otherSlot >= 0)
                Squad.Update(otherSlot, null);
        }
        Squad.Update(slotIndex, friend);
    }

    public Collection<IdWithString> GetDreamSquadForSnapshot() {
        return Squad.AsParamForServer();
    }

    public void PrepareDreamSquad(Action<bool> onFinish) {
        if (Player.DreamSquadApprequestBatchEnabled)
            FetchUserIdsByOneRequest(onFinish);
        else 
            FetchUserIds(onFinish);
    }

    public string MyStoreName() {
        return Store.facebook.ToString();
    }

    private void FetchUserIdsByOneRequest(Action<bool> onFinish) {
        // A squad that is already full and valid reports success without sending any request.
        if (Squad.IsFullAndValid()) {
            onFinish.SafeInvoke(true);
            return;
        }
        var ids = new List<string>();
        // Tokens are sent in slot order, and the reply is assigned back by the same index. The
        // reply therefore needs at least Members.Length ids, in matching order.
        foreach (var member in Squad.Members) {
            ids.Add(member.FacebookInfo.InviteToken);
        }
        GetFacebookIds(ids,
            (facebookIds) => {
                for (var i = 0; i < Squad.Members.Length; ++i) {
                    Squad.Members[i].FacebookInfo.Id = facebookIds[i];
                }
                onFinish.SafeInvoke(true);
            },
            () => onFinish.SafeInvoke(false),
            () => onFinish.SafeInvoke(false)
        );
    }

    private void FetchUserIds(Action<bool> onFinish) {
        if (Squad.IsFullAndValid()) {
            onFinish.SafeInvoke(true);
            return;
        }
        
        // Each successful reply stores one id and calls this method again. The chain stops with
        // true once the squad is full and valid. It stops with false when no member without an id
        // remains, or when a request fails, is cancelled or returns an empty id. For example, two
        // members without ids lead to two requests, one after the other.
        var candidate = Squad.NextWithoutId();
        if (candidate == null) {
            onFinish.SafeInvoke(false);
            return;
        }
        GetFacebookId(candidate.FacebookInfo.InviteToken,
            (id) => {
                if (string.IsNullOrEmpty(id)) {
                    onFinish.SafeInvoke(false);
                    return;
                }
                candidate.FacebookInfo.Id = id;
                FetchUserIds(onFinish);
            },
            () => onFinish.SafeInvoke(false),
            () => onFinish.SafeInvoke(false)
        );
    }
    
    private void GetFacebookIds(List<string> tokens, Action<List<string>> onSuccess, Action onFail, Action onCancel) {
        // The returned holder is kept in a field. Each outcome callback releases it before calling
        // the caller's callback.
        _appRequestHolder = MenuContext.FacebookViralService.SendAppRequest(tokens, Localization.GetText(AppRequestDesc, false), Localization.GetText(AppRequestTitle, false),
            (ids) => {
                Holder.SafeRelease(ref _appRequestHolder);
                onSuccess.SafeInvoke(ids);
            }, 
            () => {
                Holder.SafeRelease(ref _appRequestHolder);
                onFail.SafeInvoke();
            }, 
            () => {
                Holder.SafeRelease(ref _appRequestHolder);
                onCancel.SafeInvoke();
            }
        );
    }
    
    private void GetFacebookId(string inviteToken, Action<string> onSuccess, Action onFail, Action onCancel) {
        var ids = new List<string>{inviteToken};
        GetFacebookIds(ids, 
            (facebookIds) => {
                // An empty or null reply becomes an empty id instead of failing; the caller then
                // decides what to do with it.
                var id = (facebookIds != null && facebookIds.Count > 0) ? facebookIds[0] : string.Empty;
                onSuccess.SafeInvoke(id);
            },
            onFail,
            onCancel
        );
    }
    
    /// <summary>
    /// Waiting for the end of the frame lets every reward message mailed in that frame join the
    /// batch. The list is copied and cleared, and the field is set to null, before the popup is
    /// created, so a message arriving later starts a new coroutine.
    /// </summary>
    private IEnumerator WaitForInviterRewardMessages() {
        yield return new WaitForEndOfFrame();
        var messages = new List<InviterRewardMailMessage>(_messages);
        _messages.Clear();
        _waitForRewardMesssagesCoroutine = null;
        GameUI.ReferralBonusPopup.Create(messages);
    }

    public Holder GetReferralList(Action<ReferralInfoMessage> onSuccess, ErrorCallback onError) {
        return RestApiClient.ReferralResource.List(onSuccess, onError);
    }
    
    private Holder _appRequestHolder;
    private Coroutine _waitForRewardMesssagesCoroutine;

    private readonly List<InviterRewardMailMessage> _messages = new List<InviterRewardMailMessage>();

    const string AppRequestTitle = "fb/friends_squad_request_header";
    const string AppRequestDesc = "fb/friends_squad_request_text";
    /// <summary>
    /// PlayerPrefs key holding 1 once the influence robots announcement has been shown.
    /// </summary>
    const string SpendPopupPref = "InfluenceRobotsPopup";
    const string InfluenceRobotsPopupPrefab = "UI/Popups/InfluenceRobotsPopup";
}
