/*
 * Keeps a client-side cache of the player's quests, the skip price and the free-skip counters, and
 * sends quest actions (finish, skip, link click, ad progress, mark read) to the server. Callers
 * get the list through List, which may first wait after a clan change and then returns the cache
 * if actual() holds, or else runs one shared list request through fetch. Every server response
 * that carries quests goes through the private apply overloads, which localize the text, replace
 * or merge the cache, sort it with Compare and raise OnListUpdated. Mail messages make the cache
 * stale by setting _cachedLastQuestModificationTime to -1. Per-quest viewed marks are saved in
 * player prefs and drive IsNew and IsModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using Game.Logger;
using Game.Mail;
using GameUI;
using Game.Localization;
using JetBrains.Annotations;
using MVCS.Services;
using Solvovel.App.Utils.Extensions;
using RSG;
using Scripts.Utils;
using UtilsPrefs;

public class QuestsManager : Service, IMailSubscriber<FacebookLinkChangedMailMessage>, IMailSubscriber<LoggerChangedMailMessage>, IMailSubscriber<FacebookPostShared>,
    IMailSubscriber<FestivalUpdatedMailMessage>, IMailSubscriber<MyClanStateChanged>
{
    public event Action OnUsedLastFreeSkip;
    public event Action OnSkipPriceChanged;
    public event Action<List<QuestInfo>> OnListUpdated;
    public event Action<string> OnQuestCompletedByAction;

    /// <summary>
    /// The holder from the most recent request of each kind, kept so End can release it.
    /// </summary>
    private Holder _finishHolder;
    private Holder _skipHolder;
    private Holder _clickHolder;

    /// <summary>
    /// Set while a list request is pending; the two delegates collect the callbacks of every caller
    /// that waits on that request.
    /// </summary>
    private Holder _questListHolder;
    private Action<List<QuestInfo>> _onListFetched;
    private ErrorCallback _onListFailed;
    private readonly List<QuestInfo> _cachedQuests = new List<QuestInfo>();
    /// <summary>
    /// The server's latest quest modification time; -1 means unknown or stale, and actual() is
    /// false until a garage or badge response sets a positive value.
    /// </summary>
    private long _cachedLastQuestModificationTime = -1;
    /// <summary>
    /// -1 in these three fields means the server has not sent the value yet; Reset puts them back
    /// to -1.
    /// </summary>
    private int _cachedFreeSkips = -1;
    private int _cachedSkipPrice = -1;
    private int _cachedMaxQuestFreeSkips = -1;

    /// <summary>
    /// Passed to TimerUtils.WaitFor to delay the first list request after a clan change.
    /// </summary>
    private const short ClanChangedWaitTime = 2;
    private bool _needClanChangedDelay = false;

    /// <summary>
    /// Saved pairs of quest id and the modificationMillis the player has seen for that quest.
    /// </summary>
    private readonly XmlPlayerPrefsStore<List<IdWithLong>> _viewedQuests = new XmlPlayerPrefsStore<List<IdWithLong>>("quest_last_modification_viewed_by_quests");

    public List<IdWithLong> LastModificationViewed
    {
        // An empty list is created and assigned when the store holds nothing, so callers never get
        // null; it is only saved by MarkAsViewed or clearMark.
        get { return _viewedQuests.Value ?? (_viewedQuests.Value = new List<IdWithLong>()); }
    }

    public long GetLastModificationViewedByQuest([NotNull] string questId)
    {
        return LastModificationViewed.Find(x => x.id == questId).May(x => x.value);
    }

    public long LastModificationTimeInCachedQuests
    {
        get
        {
            // Starting at 0 means an empty cache yields 0, so actual() cannot be true for it: it
            // needs a server time above 0 and no greater than this value.
            long lastModificationTime = 0;
            if (_cachedQuests != null)
                foreach (QuestInfo q in _cachedQuests)
                    lastModificationTime = Math.Max(lastModificationTime, q.modificationMillis);
            return lastModificationTime;
        }
    }

    public bool QuestButtonAccessible
    {
        // False when the server custom params have not arrived, whatever the player level.
        get { return Player.serverCustomParamsData != null && Player.level >= Player.serverCustomParamsData.questsAvailableSince; }
    }
    
    public bool QuestsButtonVisible
    {
        get { return Player.serverCustomParamsData != null && !Player.serverCustomParamsData.notShowQuestsButton; }
    }

    private string _clanLeague;
    public string ClanLeague
    {
        get { return _clanLeague; }
    }

    private List<ContentItemInfo> _clanLeagueUpdateRewards;
    public List<ContentItemInfo> ClanLeagueUpdateRewards
    {
        get { return _clanLeagueUpdateRewards; }
    }

    private long _clanQuestsUpdateDate;
    public long ClanQuestsUpdateDate
    {
        get { return _clanQuestsUpdateDate; }
    }
    
    public int FreeSkips
    {
        get { return _cachedFreeSkips; }
    }

    public int SkipsPerDay
    {
        get { return _cachedMaxQuestFreeSkips; }
    }

    public int QuestsCapacity
    {
        // Returns -1 when the custom params have not arrived.
        get { return Player.CustomParamsData == null ? -1 : Player.CustomParamsData.maxQuestAdditionalCount; }
    }

    /// <summary>
    /// Rebuilds the whole mark list from allQuests. Quests found in viewedQuests (matched with
    /// IndexOf) get their current modificationMillis, other quests keep their old mark, and marks
    /// for quests missing from allQuests are dropped.
    /// </summary>
    public void MarkAsViewed(IList<QuestInfo> viewedQuests, IList<QuestInfo> allQuests)
    {
        var viewedMarks = new List<IdWithLong>();
        foreach (QuestInfo quest in allQuests)
        {
            long lastModification = viewedQuests.IndexOf(quest) != -1
                ? quest.modificationMillis
                : LastModificationViewed.Find(x => x.id == quest.id).May(x => x.value);

            viewedMarks.Add(new IdWithLong
            {
                id = quest.id,
                value = lastModification
            });
        }
        _viewedQuests.Value = viewedMarks;
        _viewedQuests.Save();
    }

    /// <summary>
    /// Clears and saves the marks, so every quest is compared against an empty mark list
    /// afterwards.
    /// </summary>
    public void clearMark()
    {
        _viewedQuests.Value = null;
        _viewedQuests.Save();
    }

    public IPromise<List<QuestInfo>> List(bool force = false)
    {
        var delayPromise = new Promise();
        // The flag is cleared only when the timer fires, so each List call made during the wait
        // starts its own timer. Calls made after that go straight to the cache check.
        if (_needClanChangedDelay)
            ApplicationContext.CoroutineRunner.Start(TimerUtils.WaitFor(ClanChangedWaitTime, () =>
            {
                _needClanChangedDelay = false;
                delayPromise.Resolve();
            }));
        else
            delayPromise.Resolve();

        return delayPromise.Then(() => FetchWithCache(force));
    }

    private IPromise<List<QuestInfo>> FetchWithCache(bool force = false)
    {
        // The cache list instance itself is returned, not a copy, so callers see later merges and
        // sorts.
        if (!force && actual())
        {
            return Promise<List<QuestInfo>>.Resolved(_cachedQuests);
        }

        var promise = new Promise<List<QuestInfo>>();
        // Errors are wrapped in RestClient.ResourceException so the promise can be rejected.
        fetch(list => { promise.Resolve(list); }, (status, code, message) => { promise.Reject(new RestClient.ResourceException(status, code, message)); });
        return promise;
    }
    public Holder finish(string questId, Action<QuestInfo> onSuccess, ErrorCallback onError)
    {
        // The quest is looked up before the request because remove(questId) takes it out of the
        // cache in the success path.
        var finishedQuest = find(questId);
        // The caller can release this holder to drop the callbacks: each path delivers only if
        // SafeCheck passes and then releases it, so onSuccess or onError runs at most once.
        var callbackHolder = new SimpleHolder();
        _finishHolder = RestApiClient.QuestResource.Finish(questId, result =>
        {
            MenuContext.Wallet.Apply(result.WalletUpdateMessage);
            // The popup shows only the first reward. Closing it posts QuestFinishedMailMessage and
            // refetches the list.
            GenericRewardPopup.Create(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.transform).Setup(finishedQuest.reward.Rewards.First(), () =>
            {
                MailMessenger.AddMessageToInbox(new QuestFinishedMailMessage(finishedQuest));
                MenuContext.QuestsManager.immediatelyFetch();
            }, "NORMAL", false).Show();

            remove(questId);
            
            // Stores the new skip price and free skips and merges result.quests into the cache.
            apply(result);
            // When the reward has an item type, mechs and equipment are reloaded before onSuccess.
            // A reload failure goes to onError with status 0.
            if (!string.IsNullOrEmpty(result.itemType))
            {
                Player.LoadMechsAndEquip(() =>
                {
                    if (callbackHolder.SafeCheck())
                        onSuccess(finishedQuest);
                    callbackHolder.SafeRelease();
                }, (info) =>
                {
                    if (callbackHolder.SafeCheck())
                        onError(0, RestClientUtils.GetResponseError(info), RestClientUtils.GetErrorMessage(info));
                    callbackHolder.SafeRelease();
                });
            } else
            {
                if (callbackHolder.SafeCheck())
                    onSuccess(finishedQuest);
                callbackHolder.SafeRelease();
            }
        }, (status, code, message) =>
        {
            if (callbackHolder.SafeCheck())
                onError(status, code, message);
            callbackHolder.SafeRelease();
        });
        return callbackHolder;
    }

    public Holder skip(string questId, Action<List<QuestInfo>> onSuccess, ErrorCallback onError)
    {
        var callbackHolder = new SimpleHolder();
        // On success the wallet is updated and the skipped quest is swapped for result.quests
        // through replaceOrAddQuest. Unlike apply, this path does not re-sort the cache, raise
        // OnListUpdated or change the skip counters.
        _skipHolder = RestApiClient.QuestResource.Skip(questId, "quests_screen", result =>
        {
            MenuContext.Wallet.Apply(result);
            remove(questId);
            result.quests.ForEach(replaceOrAddQuest);
            if (callbackHolder.SafeCheck())
                onSuccess(result.quests);
            callbackHolder.SafeRelease();
        }, (status, code, message) =>
        {
            if (callbackHolder.SafeCheck())
                onError(status, code, message);
            callbackHolder.SafeRelease();
        });
        return callbackHolder;
    }

    public Holder click(string questId, string link, Action onSuccess, ErrorCallback onError)
    {
        var callbackHolder = new SimpleHolder();
        _clickHolder = RestApiClient.QuestResource.ClickLink(questId, link, result =>
        {
            // The list is refetched only when the caller's holder is still valid.
            if (callbackHolder.SafeCheck())
            {
                immediatelyFetch();
                onSuccess();
            }
            callbackHolder.SafeRelease();
        }, (status, code, message) =>
        {
            if (callbackHolder.SafeCheck())
                onError(status, code, message);
            callbackHolder.SafeRelease();
        });
        return callbackHolder;
    }

    public Holder AddProgressByAd(string questId, VideoAdInGame placement, Action<QuestList> onSuccess, ErrorCallback onError)
    {
        var callbackHolder = new SimpleHolder();
        // Shares _skipHolder with skip, so whichever starts later replaces the stored holder. The
        // callbacks are not gated by SafeCheck: the holder is released first and the callback
        // always runs.
        _skipHolder = RestApiClient.QuestResource.AddProgressByVideoAd(questId, placement, result =>
        {
            callbackHolder.SafeRelease();
            // replaceAll is true, so the returned list replaces the whole cache.
            apply(result, true);
            onSuccess.SafeInvoke(result);
        }, (status, code, message) =>
        {
            callbackHolder.SafeRelease();
            onError.SafeInvoke(status, code, message);
        });
        return callbackHolder;
    }

    public Holder MarkAsRead(string questId, Action<QuestInfo> onSuccess, ErrorCallback onError)
    {
        // The returned holder is not stored, so End does not release it.
        return RestApiClient.QuestResource.MarkAsRead(questId, resultQuest =>
        {
            replaceOrAddQuest(resultQuest);
            MailMessenger.AddMessageToInbox(new QuestChangedLightMailMessage());
            onSuccess.SafeInvoke(resultQuest);
        }, onError);
    }

    private QuestInfo find(string id)
    {
        return _cachedQuests.Find(q => q.id == id);
    }

    public void Reset()
    {
        _cachedQuests.Clear();
        _cachedLastQuestModificationTime = -1;
        _cachedFreeSkips = -1;
        _cachedSkipPrice = -1;
        _cachedMaxQuestFreeSkips = -1;
        clearMark();
    }

    public void immediatelyFetch()
    {
        fetch(null, null);
    }

    public bool IsNew(QuestInfo quest)
    {
        // New means created after the seen mark; modified, below, means changed after it.
        return quest.createTime > GetLastModificationViewedByQuest(quest.id);
    }

    public bool IsModified(QuestInfo quest)
    {
        return quest.modificationMillis > GetLastModificationViewedByQuest(quest.id);
    }

    public bool hasTutorial(QuestInfo quest)
    {
        return quest.highlights != null && quest.highlights.Count > 0;
    }

    public bool isFacebook(QuestInfo quest)
    {
        // Expects labels to be non-null. List.Find returns null when no label matches.
        return quest.labels.Find(lbl => lbl.Equals("LINK_FB")) != null;
    }
    
    public bool isDreamSquad(QuestInfo quest)
    {
        return quest.labels.Find(lbl => lbl.Equals("DREAM_SQUAD")) != null;
    }

    public bool isBirthday(QuestInfo quest)
    {
        return quest.labels.Find(lbl => lbl.Equals("BIRTHDAY_QUEST")) != null;
    }

    public bool isPayment(QuestInfo quest)
    {
        return quest.labels.Find(lbl => lbl.Equals("PAYMENT_QUEST")) != null;
    }

    public bool isYoutube(QuestInfo quest)
    {
        return quest.labels.Find(lbl => lbl.Equals("YOUTUBE_QUEST")) != null;
    }

    public bool isDaily(QuestInfo quest)
    {
        // Daily is the leftover case: no tutorial highlights and none of the special labels.
        return !hasTutorial(quest) && !isFacebook(quest) && !isBirthday(quest) && !isDreamSquad(quest) && !isPayment(quest) && !isYoutube(quest);
    }

    public bool HasUndoneFacebookQuestInCache()
    {
        // Returns false while the cache is stale, so the Facebook and share mail handlers
        // invalidate only a cache that is still in use.
        if (!actual() || _cachedQuests == null) return false;
        for (int i = 0; i < _cachedQuests.Count; i++)
            if (isFacebook(_cachedQuests[i]) && !isCompleted(_cachedQuests[i])) return true;
        return false;
    }
    
    public bool HasUndoneDreamSquadQuestInCache()
    {
        if (!actual() || _cachedQuests == null) return false;
        for (int i = 0; i < _cachedQuests.Count; i++)
            if (isDreamSquad(_cachedQuests[i]) && !isCompleted(_cachedQuests[i])) return true;
        return false;
    }

    public bool isCompleted(QuestInfo quest)
    {
        return quest.current >= quest.target;
    }

    /// <summary>
    /// Sort order: birthday first, then Facebook, dream squad, tutorial, payment, completed before
    /// incomplete, then higher sortWeight first. It reads the shared MenuContext.QuestsManager
    /// rather than an instance.
    /// </summary>
    public static int Compare(QuestInfo x, QuestInfo y)
    {
        var manager = MenuContext.QuestsManager;
        int compareResult;
        compareResult = (manager.isBirthday(x) ? 0 : 1).CompareTo(manager.isBirthday(y) ? 0 : 1);
        if (compareResult == 0) compareResult = (manager.isFacebook(x) ? 0 : 1).CompareTo(manager.isFacebook(y) ? 0 : 1);
        if (compareResult == 0) compareResult = (manager.isDreamSquad(x) ? 0 : 1).CompareTo(manager.isDreamSquad(y) ? 0 : 1);
        if (compareResult == 0) compareResult = (manager.hasTutorial(x) ? 0 : 1).CompareTo(manager.hasTutorial(y) ? 0 : 1);
        if (compareResult == 0) compareResult = (manager.isPayment(x) ? 0 : 1).CompareTo(manager.isPayment(y) ? 0 : 1);
        if (compareResult == 0) compareResult = (x.current >= x.target ? 0 : 1).CompareTo(y.current >= y.target ? 0 : 1);
        // For example, weights x=5 and y=2 give 2-5=-3, so x sorts before y.
        if (compareResult == 0) compareResult = y.sortWeight - x.sortWeight;
        return compareResult;
    }

    public bool isCompleted(string questId)
    {
        var quest = find(questId);
        if (quest != null) return isCompleted(quest);
        // A quest missing from the cache counts as completed.
        return true;
    }

    public int skipPrice(QuestInfo quest)
    {
        // 0 on the quest means use the global skip price, which is -1 until the server sends one.
        if (quest.skipPrice == 0)
            return _cachedSkipPrice;
        return quest.skipPrice;
    }

    public int skipPrice(string questId)
    {
        var quest = find(questId);
        if (quest != null)
            return skipPrice(quest);
        // -1 for an id missing from the cache.
        return -1;
    }

    public void MailReceived(LoggerChangedMailMessage message)
    {
        OnLoggerChanged(message.MatchInfo);
    }

    public void MailReceived(FestivalUpdatedMailMessage message)
    {
        immediatelyFetch();
    }

    private void OnLoggerChanged(IMatchInfo matchInfo)
    {
        // Removing first stops the handler from being added twice to the same logger info.
        UnSubscribeFromLogger();
        SubscribeToLogger();
    }

    private void SubscribeToLogger()
    {
        if (MatchLogger.info != null)
        {
            MatchLogger.info.battleResultRecievedEvent += OnBattleResultRecieved;
        }
    }

    private void UnSubscribeFromLogger()
    {
        if (MatchLogger.info != null)
        {
            MatchLogger.info.battleResultRecievedEvent -= OnBattleResultRecieved;
        }
    }

    private void OnBattleResultRecieved(BattleResultInfo result)
    {
        // Battle results merge the affected quests into the cache without a refetch.
        MenuContext.QuestsManager.apply(result);
    }

    public void MailReceived(FacebookLinkChangedMailMessage message)
    {
        // Only linking, and only with an unfinished Facebook quest cached, makes the cache stale
        // so the next List refetches.
        if (message.IsLinked && HasUndoneFacebookQuestInCache())
            _cachedLastQuestModificationTime = -1;
    }

    public void MailReceived(FacebookPostShared message)
    {
        if (message.Type == PostInfo.PostType.DreamSquad && HasUndoneDreamSquadQuestInCache())
            _cachedLastQuestModificationTime = -1;
    }

    public void MailReceived (MyClanStateChanged message)
    {
        _cachedLastQuestModificationTime = -1;
        // Also sets the flag that makes the next List wait before it fetches.
        _needClanChangedDelay = true;
    }

    public void apply(GarageMessage message)
    {
        _cachedLastQuestModificationTime = message.lastQuestModificationTime;
        if (message.customParamsMessage != null)
            _cachedMaxQuestFreeSkips = message.customParamsMessage.maxQuestFreeSkips;
    }

    public void apply(BattleResultInfo result)
    {
        if (result.affectedQuests != null)
        {
            apply(result.affectedQuests, false);
        }
    }

    public void apply(QuestEndResult res)
    {
        // Skip price and free skips are set before the merge, so their events fire before
        // OnListUpdated.
        applyNewSkipPrice(res.skipPrice);
        applyNewFreeSkips(res.freeSkips);
        apply(res.quests, false);
    }

    public void apply(BadgeResponseMessage res)
    {
        _cachedLastQuestModificationTime = res.lastQuestModificationTime;
    }
    
    public void apply(VerifyPurchaseResponse res)
    {
        if (res.questList != null)
            apply(res.questList, false);
    }

    public bool actual()
    {
        // Example: server time 1000 with newest cached quest 1200 gives true; server time 1500
        // gives false, and so does -1.
        return _cachedLastQuestModificationTime > 0 && _cachedLastQuestModificationTime <= LastModificationTimeInCachedQuests;
    }

    private void apply(List<QuestInfo> quests, bool replaceAll)
    {
        for (int i = 0; i < quests.Count; i++)
        {
            // A localization key takes priority over the server text. A description with no key is
            // unescaped instead.
            if (!string.IsNullOrEmpty(quests[i].nameKey))
                quests[i].name = Localization.GetText(quests[i].nameKey, false);
            if (!string.IsNullOrEmpty(quests[i].descriptionKey))
                quests[i].description = Localization.GetText(quests[i].descriptionKey, false);
            else
            {
                string unescapedDescription = quests[i].description;
                quests[i].description = UIUtils.UnescapeString(unescapedDescription);
            }
        }

        if(MenuContext.BadgesUpdateService != null)
            MenuContext.BadgesUpdateService.Update();
        
        // A full list replaces the cache; partial lists are merged by id.
        if (replaceAll)
        {
            _cachedQuests.Clear();
            _cachedQuests.AddRange(quests);
        }
        else if (quests != null && quests.Count > 0)
        {
            foreach (QuestInfo q in quests) replaceOrAddQuest(q);
        }

        // Re-sorted after every apply, because replaceOrAddQuest appends at the end.
        _cachedQuests.Sort(Compare);

        // Subscribers receive the live cache list.
        if (OnListUpdated != null) OnListUpdated(_cachedQuests);
    }

    private void apply(QuestList questsList, bool replaceAll)
    {
        applyNewSkipPrice(questsList.skipPrice);
        applyNewFreeSkips(questsList.freeSkips);

        MenuContext.VideoAdStateService.Apply(questsList);

        apply(questsList.quests, replaceAll);

        // The clan league fields are overwritten on every QuestList, including with null.
        _clanLeague = questsList.ClanLeague;
        _clanLeagueUpdateRewards = questsList.ClanLeagueUpdateRewards;
        _clanQuestsUpdateDate = questsList.NextUpdate;
    }

    private Holder fetch(Action<List<QuestInfo>> onSuccess, ErrorCallback onError)
    {
        // Only one list request is in flight at a time. A second fetch while one is pending gets
        // the same holder, and its callbacks are answered by that request. This is why
        // immediatelyFetch can be called freely.
        _onListFetched += onSuccess;
        _onListFailed += onError;
        // A new request starts only when no list request is pending.
        if (!_questListHolder.SafeCheck())
        {
            _questListHolder = RestApiClient.QuestResource.List(list =>
            {
                // The holder is released and the callbacks are taken and cleared before apply
                // runs. A fetch started from OnListUpdated or from a callback therefore begins a
                // new request and its callbacks are kept.
                Holder.SafeRelease(ref _questListHolder);
                var fetched = _onListFetched;
                _onListFetched = null; _onListFailed = null;
                apply(list, true);
                fetched.SafeInvoke(_cachedQuests);
            }, (status, code, message) =>
            {
                Holder.SafeRelease(ref _questListHolder);
                var failed = _onListFailed;
                _onListFetched = null; _onListFailed = null;
                failed.SafeInvoke(status, code, message);
            });
        }

        return _questListHolder;
    }

    private bool remove(string questId)
    {
        // Removes only the first entry with this id and reports whether one was found.
        int index = _cachedQuests.FindIndex(q => q.id == questId);
        if (index >= 0)
        {
            _cachedQuests.RemoveAt(index);
            return true;
        }
        return false;
    }

    private void replaceOrAddQuest(QuestInfo newQuest)
    {
        // The replaced quest moves to the end of the cache until the next sort.
        remove(newQuest.id);
        _cachedQuests.Add(newQuest);
    }
    
    private void applyNewSkipPrice(int newSkipPrice)
    {
        // The event fires only when the value changes and there is a subscriber, but the value is
        // stored either way. The first price received, changing from -1, also fires it.
        if (_cachedSkipPrice != newSkipPrice && OnSkipPriceChanged != null)
        {
            _cachedSkipPrice = newSkipPrice;
            OnSkipPriceChanged();
        } else
            _cachedSkipPrice = newSkipPrice;
    }

    private void applyNewFreeSkips(int newFreeSkips)
    {
        // Fires only when the count goes from positive to zero or below. For example 1 to 0 fires,
        // while 0 to 0 and -1 to 0 do not.
        if (_cachedFreeSkips > 0 && newFreeSkips <= 0 && OnUsedLastFreeSkip != null)
        {
            _cachedFreeSkips = newFreeSkips;
            OnUsedLastFreeSkip();
        } else
            _cachedFreeSkips = newFreeSkips;
    }
    
    private void checkCompletedQuests(AbstractMessage response)
    {
        // Runs for every REST response and raises the event once for each completed quest id in
        // it.
        if (OnQuestCompletedByAction == null || response == null || response.completedQuests == null || response.completedQuests.Count == 0)
            return;
        foreach (string questId in response.completedQuests)
        {
            OnQuestCompletedByAction(questId);
        }
    }
    
    public override void Begin()
    {
        // The battle logger hook is attached only later, when a LoggerChangedMailMessage arrives.
        RestApiClient.SubscribeToResponse(checkCompletedQuests);
        MailMessenger.Subscribe<FacebookLinkChangedMailMessage>(this);
        MailMessenger.Subscribe<LoggerChangedMailMessage>(this);
        MailMessenger.Subscribe<FacebookPostShared>(this);
        MailMessenger.Subscribe<FestivalUpdatedMailMessage>(this);
        MailMessenger.Subscribe<MyClanStateChanged>(this);
    }

    public override void End()
    {
        MailMessenger.Unsubscribe<FacebookLinkChangedMailMessage>(this);
        MailMessenger.Unsubscribe<LoggerChangedMailMessage>(this);
        MailMessenger.Unsubscribe<FacebookPostShared>(this);
        MailMessenger.Unsubscribe<FestivalUpdatedMailMessage>(this);
        MailMessenger.Unsubscribe<MyClanStateChanged>(this);
        Holder.SafeRelease(ref _skipHolder);
        Holder.SafeRelease(ref _finishHolder);
        Holder.SafeRelease(ref _questListHolder);
        // The waiting list callbacks are dropped, so callers of a pending fetch get no answer.
        _onListFetched = null; _onListFailed = null;
        Holder.SafeRelease(ref _clickHolder);
    }
}
