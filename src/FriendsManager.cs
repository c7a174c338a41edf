/*
 * Collects friend identities from each registered provider (platform social and Facebook), matches
 * them to server player ids, fills in their profiles, and publishes the result in the shared
 * Friends dictionary. GetFriends answers from that dictionary if it was refreshed within the last
 * 15 seconds; otherwise it queues the callback and starts a sync. A sync runs SyncFriends, then
 * each provider's LoadFriends, then OnLoadFriendsSuccess counting replies down, then
 * ResolveSocialIdentifiers, then ResolveSocialIdentifiersSuccess, then a profile fetch, and ends
 * in SyncFinished, which posts FriendsSyncedMailMessage and delivers the queued callbacks. Mail
 * about Facebook permissions, social sign-in and clan changes triggers a resync, drops friends of
 * one type, or expires the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Game.Core;
using Scripts.Utils;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Api;
using static BattleMechs.Client.RestApiClient;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;

using Game.Mail;

public class FriendsManager : Game.Core.Service, Game.Mail.IMailSubscriber<Game.Mail.ClanNotificationReceived>, Game.Mail.IMailSubscriber<LocalClanMailMessage>, Game.Mail.IMailSubscriber<Game.Mail.FacebookPermissionsUpdated>, Game.Mail.IMailSubscriber<GCManager.SocialMailMessage>, Game.Mail.IMailSubscriber<Game.Mail.FacebookLoggedOut>, Game.Mail.IMailSubscriber<Game.Mail.PlayerGarageMessageUpdated>
{
    /// <summary>
    /// Identities gathered from all providers during the current sync; replaced at the start of
    /// each sync and appended to by every provider reply.
    /// </summary>
    private List<Identity> _friendsIdentities = new List<Identity>();
    /// <summary>
    /// Holders of the in-flight provider loads; null until the first ReleaseHolders call creates
    /// the list.
    /// </summary>
    private List<Game.Core.Holder> _holders;

    /// <summary>
    /// Keyed by server player id; the same instance is handed to callbacks and to the synced
    /// message.
    /// </summary>
    public Dictionary<string, SocialFriendInfo> Friends { get; private set; }

    private Dictionary<string, IFriendsProvider> _friendProviders;

    /// <summary>
    /// True from SyncFriends until SyncFinished; it makes overlapping sync requests return at once.
    /// </summary>
    private bool _inSync = false;
    /// <summary>
    /// Number of providers that have not yet answered in the current sync.
    /// </summary>
    private int _requestsInProgress = 0;
    /// <summary>
    /// Set when every provider has answered but the player was not yet loaded, so the sync is
    /// paused.
    /// </summary>
    private bool _waitingForPlayer = false;

    /// <summary>
    /// Callbacks waiting for the running sync, keyed by a probed hash of the delegate (see
    /// GetFriends).
    /// </summary>
    private Dictionary<int, HolderToCallback> _onGotFriends = new Dictionary<int, HolderToCallback>();

    private class HolderToCallback
    {
        public Holder Holder;
        public System.Action<Dictionary<string, SocialFriendInfo>> Callback;

        public HolderToCallback()
        {
        }
    }

    public FriendsManager() : base()
    {
    }

    public override void Begin()
    {
        Friends = new Dictionary<string, SocialFriendInfo>();
        _friendProviders = new Dictionary<string, IFriendsProvider>();

        SocialFriendsProvider socialProvider = new SocialFriendsProvider();
        _friendProviders[socialProvider.IdentityType] = socialProvider;

        FacebookFriendsProvider fbProvider = new FacebookFriendsProvider();
        _friendProviders[fbProvider.IdentityType] = fbProvider;

        Game.Mail.MailMessenger.Subscribe<Game.Mail.FacebookPermissionsUpdated>(this);
        Game.Mail.MailMessenger.Subscribe<Game.Mail.FacebookLoggedOut>(this);

        _lastCacheUpdatingTime = 0;
        SyncFriends();

        Game.Mail.MailMessenger.Subscribe<Game.Mail.ClanNotificationReceived>(this);
        Game.Mail.MailMessenger.Subscribe<LocalClanMailMessage>(this);
        Game.Mail.MailMessenger.Subscribe<GCManager.SocialMailMessage>(this);
        Game.Mail.MailMessenger.Subscribe<Game.Mail.PlayerGarageMessageUpdated>(this);
    }

    public override void End()
    {
        // Pending provider loads are released before the providers themselves are disposed.
        ReleaseHolders();

        foreach (var provider in _friendProviders.Values)
        {
            provider.OnDispose();
        }

        Game.Mail.MailMessenger.Unsubscribe<Game.Mail.PlayerGarageMessageUpdated>(this);
        Game.Mail.MailMessenger.Unsubscribe<Game.Mail.ClanNotificationReceived>(this);
        Game.Mail.MailMessenger.Unsubscribe<LocalClanMailMessage>(this);
        Game.Mail.MailMessenger.Unsubscribe<GCManager.SocialMailMessage>(this);
        Game.Mail.MailMessenger.Unsubscribe<Game.Mail.FacebookLoggedOut>(this);
        Game.Mail.MailMessenger.Unsubscribe<Game.Mail.FacebookPermissionsUpdated>(this);
    }

    public int GetActiveProvidersCount()
    {
        int activeProvidersCount = 0;
        foreach (IFriendsProvider provider in _friendProviders.Values)
        {
            if (provider.IsAccessible == true)
            {
                ++activeProvidersCount;
            }
        }
        return activeProvidersCount;
    }

    public bool HasFriends()
    {
        // Friends are hidden when no provider is accessible, even if the dictionary still holds
        // entries.
        return GetActiveProvidersCount() > 0 && Friends.Count > 0;
    }

    private void RemoveFriendsWithType(FriendType idenitityMask)
    {
        if (Friends != null)
        {
            // Matches every entry that shares any bit with the mask, so a friend found through two
            // networks is removed entirely. The matches are copied to a list first because the
            // dictionary can't change while it is being enumerated.
            List<SocialFriendInfo> friends = Friends.Values.ToList().FindAll(x => (x.IdentityMask & idenitityMask) != 0);
            for (int i = 0; i < friends.Count; ++i)
            {
                Friends.Remove(friends[i].Player.Id);
            }
        }
    }

    public Game.Core.Holder ForceGetFriends(System.Action<Dictionary<string, SocialFriendInfo>> onSuccess)
    {
        // With the timestamp at zero, the elapsed time equals the full Unix time, so GetFriends
        // always syncs.
        _lastCacheUpdatingTime = 0;
        return GetFriends(onSuccess);
    }

    private ulong _lastCacheUpdatingTime = 0;
    /// <summary>
    /// Seconds. If the last update was at 1000 and it is now 1010, the difference is 10, which is
    /// not above 15, so the cache is served. At 1016 the difference is 16 and a sync starts.
    /// </summary>
    public const ulong cacheLifeTime = 15;
    public Game.Core.Holder GetFriends(System.Action<Dictionary<string, SocialFriendInfo>> onSuccess)
    {
        SimpleHolder holder = new SimpleHolder();

        bool updateCache = (GetUnixTime() - _lastCacheUpdatingTime) > cacheLifeTime;
        if(updateCache == true)
        {
            if(onSuccess != null)
            {
                // Linear probing from the delegate's hash code skips slots held by other
                // callbacks. The same delegate reuses its slot, so repeated requests with one
                // callback are answered once, through the newest holder.
                int key = onSuccess.GetHashCode();
                while (_onGotFriends.ContainsKey(key) && _onGotFriends[key].Callback != onSuccess)
                {
                    ++key;
                }
                _onGotFriends[key] = new HolderToCallback() {Callback = onSuccess, Holder = holder};
            }

            // If a sync is already running, this returns at once and the callback waits for that
            // sync's SyncFinished.
            SyncFriends();
        }
        else
        {
            // The cache is still fresh, so the callback is answered immediately and the returned
            // holder plays no part.
            onSuccess.SafeInvoke(Friends);
        }

        return holder;
    }

    public FriendType Resolve(string Identity)
    {
        // Keys are the providers' IdentityType strings, the same type strings the server lookup
        // sends back.
        if (_friendProviders.ContainsKey(Identity) == true)
        {
            return _friendProviders[Identity].FriendType;
        }
        return FriendType.Unknown;
    }

    private void SyncFriends()
    {
        if(_inSync == true)
        {
            return;
        }

        _inSync = true;

        // ReleaseHolders also creates the _holders list, so it must run before the loop adds to
        // it.
        ReleaseHolders();
        _friendsIdentities = new List<Identity>();

        // The counter is set to the full count before any load starts, so a provider that answers
        // synchronously can't bring it to zero early.
        _requestsInProgress = _friendProviders.Count;

        if(_friendProviders.Count == 0)
        {
            SyncFinished();
            return;
        }

        foreach (KeyValuePair<string, IFriendsProvider> pr in _friendProviders)
        {
            // Both outcomes decrement the counter first, so each provider counts once whether it
            // succeeds or fails.
            Holder holder = pr.Value.LoadFriends((List<Identity> identites) => {
                    _requestsInProgress--;
                    OnLoadFriendsSuccess(identites);
                }, () => {
                    _requestsInProgress--;
                    OnLoadFriendsFailure();
                });
            _holders.Add(holder);
        }
    }

    private void OnLoadFriendsSuccess(List<Identity> identites)
    {
        if (identites != null)
        {
            _friendsIdentities.AddRange(identites);
        }

        // Waits for the last provider. With two providers, the first reply leaves 1 and returns;
        // the second leaves 0 and continues.
        if (_requestsInProgress != 0)
        {
            return;
        }

        // The lookup's results are filtered by Player.id, so the sync pauses here and resumes on
        // the garage-updated mail.
        if(Player.isLoaded == false)
        {
            _waitingForPlayer = true;
            return;
        }

        ResolveSocialIdentifiers();
    }

    private void OnLoadFriendsFailure()
    {
        // A failed provider adds no identities but still counts as answered, so one failure
        // doesn't stall the sync.
        OnLoadFriendsSuccess(null);
    }

    private void ResolveSocialIdentifiers()
    {
        // With no identities the server is not asked, and Friends keeps its previous contents.
        if(_friendsIdentities.Count > 0)
        {
            RestApiClient.FriendResource.Find(_friendsIdentities, ResolveSocialIdentifiersSuccess, ResolveSocialIdentifiersFailure);
        }
        else
        {
            SyncFinished();
        }
    }

    private void ResolveSocialIdentifiersSuccess(Collection<Friend> response)
    {
        // Friends is cleared only here, so it stays populated until the new data has arrived.
        ClearFriends();

        for (int i = 0; i < response.Count; ++i)
        {
            string playerId = response[i].playerId;
            if (Friends.ContainsKey(playerId) == true)
            {
                // When the same player is found through a second identity type, its mask gains
                // that provider's type instead of creating a duplicate entry.
                Friends[playerId].IdentityMask = Friends[playerId].IdentityMask | Resolve(response[i].identity.identityType);
            }
            else
            {
                Friends[playerId] = new SocialFriendInfo(response[i]);
            }
        }

        // The local player can appear among the matches and is dropped before profiles are
        // requested.
        Friends.Remove(Player.id);

        var profileManager = Game.Core.ApplicationContext.ProfileManager;
        profileManager.GetPlayerProfiles(Friends.Keys.ToList(), GetPlayerProfilesSuccess, GetPlayerProfilesFailed, false);
    }

    void GetPlayerProfilesFailed(Holder holder, GetPlayerProfilesFailReason reason)
    {
        // A profile failure still finishes the sync; the friends keep whatever player and clan
        // data they already had.
        SyncFinished();
    }

    void GetPlayerProfilesSuccess(Holder holder, Dictionary<string, PlayerProfile> profiles)
    {
        foreach(var profile in profiles.Values)
        {
            BattleMechs.Client.Api.V1.Players.Player player = profile.Player;
            PlayerClan clan = profile.Clan;

            SocialFriendInfo friend;
            // Only entries still present in Friends are filled in; other returned profiles are
            // ignored.
            if(Friends.TryGetValue(player.Id, out friend))
            {
                friend.Player = player;
                friend.Clan = clan;
            }
        }

        SyncFinished();
    }

    private void ResolveSocialIdentifiersFailure(int errCode, ResponseError rerr, ErrorMessage message)
    {
        SyncFinished();
    }

    private void ReleaseHolders()
    {
        if(_holders != null)
        {
            for (int i = 0; i < _holders.Count; ++i)
            {
                _holders[i].SafeRelease();
            }
        }

        _holders = new List<Holder>();
    }

    /// <summary>
    /// Every sync path that completes ends here, whatever its outcome, so queued callbacks always
    /// receive an answer.
    /// </summary>
    private void SyncFinished()
    {
        _inSync = false;

        FriendsSyncedMailMessage msg = new FriendsSyncedMailMessage(Friends);
        Game.Mail.MailMessenger.AddMessageToInbox(msg);

        foreach (var k in _onGotFriends.Keys)
        {
            // Each callback is delivered through the holder that was returned to its caller; the
            // queue is then cleared so each callback runs once.
            _onGotFriends[k].Holder.SafeDeliver(new System.Action(() => { _onGotFriends[k].Callback.SafeInvoke(Friends); }));
        }
        _onGotFriends.Clear();

        // An empty result isn't cached, so the next GetFriends call syncs again.
        if(Friends.Count > 0)
        {
            _lastCacheUpdatingTime = GetUnixTime();
        }
    }

    private void ClearFriends()
    {
        if (Friends == null)
        {
            Friends = new Dictionary<string, SocialFriendInfo>();
        }
        else
        {
            Friends.Clear();
        }
    }

    private void AccessToProviderChanged(bool status, FriendType identityMask)
    {
        // Gaining access triggers a full resync; losing it only drops that type's friends locally,
        // without a server call.
        if (status == true)
        {
            SyncFriends();
        }
        else
        {
            RemoveFriendsWithType(identityMask);
        }
    }

    private ulong GetUnixTime()
    {
        TimeSpan span = (System.DateTime.UtcNow - new DateTime(1970, 1, 1));
        return (ulong)span.TotalSeconds;
    }

    #region IMailSubscriber implementation

    public void MailReceived(Game.Mail.FacebookPermissionsUpdated message)
    {
        FacebookService facebookService = MenuContext.FacebookService;
        // Access counts as gained only if the service exists and grants the user_friends
        // permission.
        AccessToProviderChanged(facebookService != null && facebookService.HasPermission("user_friends"), FriendType.FacebookFriend);
    }

    public void MailReceived(Game.Mail.FacebookLoggedOut message)
    {
        RemoveFriendsWithType(FriendType.FacebookFriend);
    }

    public void MailReceived(GCManager.SocialMailMessage message)
    {
        // Only an authenticate-success message counts as access; any other social message, such as
        // a failure or log-out, removes platform friends.
        AccessToProviderChanged(message is GCManager.SocialAuthenticateSuccessMessage, FriendType.PlatformSocialFriend);
    }

    public void MailReceived(LocalClanMailMessage message)
    {
        OnClanMailReceived(message.NotificationType);
    }

    public void MailReceived(Game.Mail.ClanNotificationReceived message)
    {
        OnClanMailReceived(message.NotificationType);
    }

    #endregion

    void OnClanMailReceived(BattleMechs.Client.Api.V1.NotificationType notificationType)
    {
        switch(notificationType)
        {
            case BattleMechs.Client.Api.V1.NotificationType.CLAN_USER_JOINED:
            case BattleMechs.Client.Api.V1.NotificationType.CLAN_USER_LEAVE:
            case BattleMechs.Client.Api.V1.NotificationType.CLAN_USER_PROMOTED:
            case BattleMechs.Client.Api.V1.NotificationType.CLAN_USER_INVITED:
            case BattleMechs.Client.Api.V1.NotificationType.CLAN_USER_DEMOTED:
            {
                // Clan membership changes only expire the cache; the next GetFriends call will
                // sync.
                _lastCacheUpdatingTime = 0;
                break;
            }
        }
    }

    public void MailReceived(Game.Mail.PlayerGarageMessageUpdated message)
    {
        // Resumes only a sync that was paused waiting for the player; other garage updates are
        // ignored.
        if(_inSync == true && _waitingForPlayer == true)
        {
            _waitingForPlayer = false;
            ResolveSocialIdentifiers();
        }
    }
}
