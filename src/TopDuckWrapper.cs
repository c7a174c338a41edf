/*
 * Client-side data types for player profiles, request failures and prices. PlayerProfileWrapper
 * adds an identity mask and a store to the API profile. SocialFriendInfo and
 * ClanPlayerProfileWrapper fill Player and Clan from friend, clan, battle, scoreboard or profile
 * sources. Price keeps an amount per CurrencyType in one dictionary. CurrencyType interns each
 * currency string in a static registry, so equal strings give equal values with stable ids.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message;
using Game.Core;
using GameUI;
using Scripts.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses set the inherited Player and Clan, and may also set these two fields.
/// </summary>
public class PlayerProfileWrapper : PlayerProfile
{
    public FriendType IdentityMask;
    public string Store;
}

public class SocialFriendInfo : PlayerProfileWrapper
{
    public SocialFriendInfo(BattleMechs.Client.Message.Friend friend)
    {
        Player = new BattleMechs.Client.Api.V1.Players.Player()
        {
            Id = friend.playerId,
            Name = friend.name
        };

        // The friend's identity type is translated to a FriendType by the friends manager.
        IdentityMask = MenuContext.FriendsManager.Resolve(friend.identity.identityType);
    }

    public SocialFriendInfo(BattleMechs.Client.Api.V1.Players.Player player, FriendType identity)
    {
        Player = player;
        // The mask starts at its default value, so after this OR it holds just the given identity.
        IdentityMask |= identity;
    }
}

public class ClanPlayerProfileWrapper : PlayerProfileWrapper
{
    public Action<PlayerOnlineState> OnStatusChanged;

    public bool WasTeamMate;
    public ScoreboardEntry Score;
    public long LastScoreWhileInMyClan { get; private set; }
    public long ScoreWhileInMyClan { get; private set; }
    /// <summary>
    /// Milliseconds since 1970-01-01 at which the player joined the clan. Only the clan-participant
    /// constructor sets it; every other constructor leaves it at 0.
    /// </summary>
    public long ClanEntryTime { get; private set; }

    public ClanRole Role
    {
        // No clan gives None; otherwise MyClan resolves the stored role id into a role.
        get { return Clan == null ? ClanRole.None : MyClan.GetPlayerRole(Clan.RoleId); }
    }

    public bool GiftsAvailable
    {
        get
        {
            // Minutes from the clan entry time to the estimated server clock, clamped at 0 below
            // so an entry time in the future counts as just joined.
            var delta = ServerTimeUtils.LocalTimeFromServerTime().Subtract(new DateTime(1970, 1, 1).AddMilliseconds(ClanEntryTime)).TotalMinutes;
            var giftAccessMinutes = global::Player.CustomParamsData.ClanGiftUiAvailableAfterMinutes;
            delta = delta < 0 ? 0 : delta;

            // A negative setting disables the wait. Example: with a 60-minute setting, joining 30
            // minutes ago gives false and 90 minutes ago gives true. With ClanEntryTime 0 the
            // delta spans all time since 1970, so the check passes.
            return giftAccessMinutes < 0 || delta >= giftAccessMinutes;
        }
    }

    public ClanPlayerProfileWrapper(ClanProfileWrapper clan, ClanParticipant clanParticipant)
    {
        // The clan wrapper and the participant's role id form the PlayerClan; the entry time and
        // both scores also come from the participant.
        Clan = new PlayerClan() { Details = clan, RoleId = clanParticipant.RoleId };
        Player = clanParticipant.Player;
        ClanEntryTime = (long)clanParticipant.CreatedAt.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
        ScoreWhileInMyClan = clanParticipant.Score;
        LastScoreWhileInMyClan = clanParticipant.ActivityScores.LastActivityScoreSmart();
    }

    public ClanPlayerProfileWrapper(PlayerFromLastBattle playerFromLastBattle)
    {
        Player = playerFromLastBattle.Player;
        Clan = playerFromLastBattle.Clan;
        // Records whether the player was a teammate in that battle; entry time and scores stay 0.
        WasTeamMate = playerFromLastBattle.Teammate;
    }

    public ClanPlayerProfileWrapper(BattleMechs.Client.Api.V1.Players.Player player)
    {
        Player = player;
    }

    public ClanPlayerProfileWrapper(ScoreboardEntry score)
    {
        Player = score.Player;
        Clan = score.Clan;
        Score = score;
    }


    public ClanPlayerProfileWrapper(PlayerProfile playerProfile)
    {
        Player = playerProfile.Player;
        Clan = playerProfile.Clan;
    }

    public ClanPlayerProfileWrapper(string store, PlayerProfile playerProfile)
    {
        Player = playerProfile.Player;
        Clan = playerProfile.Clan;
        Store = store;
    }
}

public class PlayerRequestFailInfo
{
    public PlayerRequestFailReason reason;
    /// <summary>
    /// Stays empty rather than null unless the server message carries a non-empty error text.
    /// </summary>
    public string errorMessage = string.Empty;
    public ErrorMessage ErrorMessage;

    public PlayerRequestFailInfo(ErrorMessage serverErrorMessage, PlayerRequestFailReason reason)
    {
        ErrorMessage = serverErrorMessage;
        this.reason = reason;

        // The raw server message is stored as given, even when null; only non-empty text replaces
        // the default.
        if (serverErrorMessage != null)
        {
            if (!string.IsNullOrEmpty(serverErrorMessage.error))
            {
                errorMessage = serverErrorMessage.error;
            }
        }
    }

    public PlayerRequestFailInfo(PlayerRequestFailReason reason)
    {
        this.reason = reason;
    }
}

/// <summary>
/// Only Hard and Soft carry ProtoMember tags, so protobuf serialization of a Price covers just
/// those two amounts. Other currencies in Money are left out.
/// </summary>
[ProtoBuf.ProtoContract]
public class Price
{
    public static readonly Price InvalidPrice = new Price();

    /// <summary>
    /// Covers the four base currencies; the predefined event currencies are not in this list.
    /// </summary>
    public static readonly List<Price.CurrencyType> PermanentCurrencyTypes = new List<CurrencyType>()
    {
        CurrencyType.HARD,
        CurrencyType.SOFT,
        CurrencyType.WP,
        CurrencyType.INFLUENCE
    };

    /// <summary>
    /// Amount per currency. The constructors and the Hard and Soft setters add only positive
    /// amounts, while Set stores any value.
    /// </summary>
    public readonly Dictionary<CurrencyType, long> Money;

    public Price()
    {
        Money = new Dictionary<CurrencyType, long>();
    }
    /// <summary>
    /// A price in soft currency alone.
    /// </summary>
    public Price(long sc)
        : this((int)sc, 0)
    {
    }

    public Price(FullTypeMessage fullTypeMessage)
        : this(fullTypeMessage.softPrice, fullTypeMessage.hardPrice, fullTypeMessage.rpPrice, fullTypeMessage.influencePrice, ConvertServerFestivalMoney(fullTypeMessage.fmPrice), ConvertServerShards(fullTypeMessage.shardPrice))
    {

    }
    /// <summary>
    /// A base currency gets an entry only when its amount is positive, so Price(0, 0) is empty and
    /// invalid. Festival and shard amounts are merged in afterwards.
    /// </summary>
    public Price(int sc, int hc, int wp = 0, int influence = 0, Dictionary<CurrencyType, long> fm = null, Dictionary<Price.CurrencyType, long> shards = null)
    {
        Money = new Dictionary<CurrencyType, long>();

        if (hc > 0) Money.Add(CurrencyType.HARD, hc);
        if (sc > 0) Money.Add(CurrencyType.SOFT, sc);
        if (wp > 0) Money.Add(CurrencyType.WP, wp);
        if (influence > 0) Money.Add(CurrencyType.INFLUENCE, influence);
        Money.Merge(fm);
        Money.Merge(shards);
    }

    /// <summary>
    /// Validity counts entries rather than amounts, so a currency stored through Set with value 0
    /// still makes the price valid.
    /// </summary>
    public bool IsValid { get { return Money.Count > 0; } }

    public bool Has(CurrencyType type)
    {
        // Get reads a missing currency as 0, so Has is false both for a missing currency and for
        // an amount that is not positive.
        return Get(type) > 0;
    }

    public KeyValuePair<CurrencyType, long> GetMainTypePrice()
    {
        // Returns the first positive entry in the dictionary's enumeration order, or UNDEFINED
        // with 0 when no entry is positive.
        foreach (var pair in Money)
        {
            if (pair.Value > 0)
            {
                return pair;
            }
        }

        return new KeyValuePair<Price.CurrencyType, long>(CurrencyType.UNDEFINED, 0);
    }

    public long Get(CurrencyType type)
    {
        long value;
        Money.TryGetValue(type, out value);
        return value;
    }

    public void Set(CurrencyType type, long value)
    {
        Money[type] = value;
    }

    /// <summary>
    /// The hard-currency amount, as the server's prices name it; like the constructor, only a
    /// positive amount keeps an entry.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public long Hard
    {
        get { return Get(CurrencyType.HARD); }
        set { SetPositive(CurrencyType.HARD, value); }
    }

    /// <summary>The soft-currency amount, as the server's prices name it.</summary>
    [ProtoBuf.ProtoMember(2)]
    public long Soft
    {
        get { return Get(CurrencyType.SOFT); }
        set { SetPositive(CurrencyType.SOFT, value); }
    }

    private void SetPositive(CurrencyType type, long value)
    {
        // Setting Hard or Soft to 0 deletes that entry, which can leave the price with IsValid
        // false.
        if (value > 0)
            Money[type] = value;
        else
            Money.Remove(type);
    }

    public static CurrencyType CurrencyTypeByString(string typeId)
    {
        return CurrencyType.Generic(typeId);
    }

    public static Dictionary<CurrencyType, long> ConvertServerFestivalMoney(Collection<IdWithLong> serverFestivalMoney)
    {
        if (serverFestivalMoney == null)
        {
            return null;
        }

        var festivalMoney = new Dictionary<CurrencyType, long>();

        for (int i = 0; i < serverFestivalMoney.Count; ++i)
        {
            var festivalMoneyInfo = serverFestivalMoney[i];
            var currencyType = CurrencyTypeByString(festivalMoneyInfo.id);

            // An id that is null, empty or UNDEFINED resolves to UNDEFINED and is skipped; a
            // repeated id keeps the last value.
            if (currencyType == CurrencyType.UNDEFINED)
            {
                continue;
            }

            festivalMoney[currencyType] = festivalMoneyInfo.value;
        }

        return festivalMoney;
    }

    public static Dictionary<CurrencyType, long> ConvertServerShards(Collection<IdWithLong> serverShards)
    {
        if (serverShards == null)
        {
            return null;
        }

        var shards = new Dictionary<CurrencyType, long>();

        for (var i = 0; i < serverShards.Count; ++i)
        {
            var shardInfo = serverShards[i];
            // Unlike the festival conversion, nothing is filtered here: any id gets registered as
            // a currency, and an empty id is stored under UNDEFINED.
            var currencyType = Price.CurrencyType.Generic(shardInfo.id);

            shards[currencyType] = shardInfo.value;
        }

        return shards;
    }

    public void SendOptionalResourceMailMessage(string entityClassId)
    {
        // Sends every currency key present in Money, including any held at 0 through Set.
        Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.OptionalResourceMailMessage(Money.Keys.ToArray()));
    }

    /// <summary>
    /// Interned currency identity. Generic returns the registered value for a string and creates it
    /// with the next id the first time, so two values from the same string compare equal.
    /// </summary>
    [Serializable]
    public struct CurrencyType : IEquatable<CurrencyType>
    {
        private static readonly Dictionary<string, CurrencyType> TypeRegistry = new Dictionary<string, CurrencyType>();
        /// <summary>
        /// Next id to hand out; it starts at 0 and rises by one with each new registration.
        /// </summary>
        public static int NextId { get; private set; }

        public const string UndefinedCurrencyId = "UNDEFINED";
        public const string HardCurrencyId = "HARD";
        public const string SoftCurrencyId = "SOFT";
        public const string WpCurrencyId = "WP";
        public const string InfluenceCurrencyId = "INFLUENCE";

        public const string LunarNyCoinCurrencyId = "LUNAR_NY_COIN";
        public const string SnowflakeCurrencyId = "SNOWFLAKE";
        public const string PumpkinCurrencyId = "PUMPKIN";
        public const string Joly4TokenCurrencyId = "JULY4_TOKEN";
        public const string GachaTokenRedCurrencyId = "GACHA_TOKEN_RED";
        public const string GachaTokenGreenCurrencyId = "GACHA_TOKEN_GREEN";
        public const string GachaTokenBlueCurrencyId = "GACHA_TOKEN_BLUE";
        public const string RoyaleTokenId = "ROYALE_TOKEN";

        /// <summary>
        /// The predefined types register in field order during static initialization. UNDEFINED
        /// gets id 0, HARD 1, SOFT 2, WP 3, INFLUENCE 4 and the event currencies 5 to 11.
        /// RoyaleTokenId is not registered here.
        /// </summary>
        public static readonly CurrencyType UNDEFINED = Generic(UndefinedCurrencyId, true);
        public static readonly CurrencyType HARD = Generic(HardCurrencyId, true);
        public static readonly CurrencyType SOFT = Generic(SoftCurrencyId, true);
        public static readonly CurrencyType WP = Generic(WpCurrencyId, true);
        public static readonly CurrencyType INFLUENCE = Generic(InfluenceCurrencyId, true);

        public static readonly CurrencyType LUNAR_NY_COIN = Generic(LunarNyCoinCurrencyId, true);
        public static readonly CurrencyType SNOWFLAKE = Generic(SnowflakeCurrencyId, true);
        public static readonly CurrencyType PUMPKIN = Generic(PumpkinCurrencyId, true);
        public static readonly CurrencyType JULY4_TOKEN = Generic(Joly4TokenCurrencyId, true);
        public static readonly CurrencyType GACHA_TOKEN_RED = Generic(GachaTokenRedCurrencyId, true);
        public static readonly CurrencyType GACHA_TOKEN_GREEN = Generic(GachaTokenGreenCurrencyId, true);
        public static readonly CurrencyType GACHA_TOKEN_BLUE = Generic(GachaTokenBlueCurrencyId, true);

        public readonly string TypeId;
        public readonly int Id;
        public readonly bool IsPredefinedType;

        private CurrencyType(string typeId, int id, bool predefinedType)
        {
            TypeId = typeId;
            Id = id;
            IsPredefinedType = predefinedType;
        }

        public static bool operator ==(CurrencyType leftHand, CurrencyType rightHand)
        {
            return leftHand.Equals(rightHand);
        }

        public static bool operator !=(CurrencyType leftHand, CurrencyType rightHand)
        {
            return !(leftHand == rightHand);
        }

        public static CurrencyType Generic(string typeId)
        {
            return Generic(typeId, false);
        }

        private static CurrencyType Generic(string typeId, bool isPredefinedType)
        {
            if (string.IsNullOrEmpty(typeId))
            {
                return UNDEFINED;
            }

            CurrencyType result;

            if (!TypeRegistry.TryGetValue(typeId, out result))
            {
                // A string is registered once; its predefined flag is fixed by that first call,
                // and later calls return the stored value.
                result = new CurrencyType(typeId, NextId, isPredefinedType);
                TypeRegistry.Add(typeId, result);
                ++NextId;
            }

            return result;
        }

        public override int GetHashCode()
        {
            int hash = 17;

            hash = hash * 23 + TypeId.GetHashCode();
            hash = hash * 23 + Id;
            hash = hash * 23 + IsPredefinedType.GetHashCode();

            return hash;
        }

        public override bool Equals(object obj)
        {
            return (obj is CurrencyType) && Equals((CurrencyType)obj);
        }

        public override string ToString()
        {
            return TypeId;
        }

        public bool Equals(CurrencyType other)
        {
            // Values compare by string, id and predefined flag. Since the registry hands out one
            // value per string, this matches comparing the strings as long as the registry is
            // unchanged.
            return other.TypeId == TypeId && other.Id == Id && other.IsPredefinedType == IsPredefinedType;
        }

        /// <summary>
        /// Calls to this method are compiled in only when UNITY_EDITOR is defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void RestoreDefaultTypeRegistry()
        {
            var customCurrencyTypes = TypeRegistry.Values.Where(typeRegistryValue => typeRegistryValue.IsPredefinedType == false).Select(typeRegistryValue => typeRegistryValue.TypeId).ToList();
            customCurrencyTypes.ForEach(x => TypeRegistry.Remove(x));
            // Every non-predefined type is dropped and NextId is reset to the remaining 12, so new
            // registrations continue right after id 11. A custom type registered again afterwards
            // may get a different id and no longer equal a value kept from before.
            NextId = TypeRegistry.Count;
        }
    }
}
