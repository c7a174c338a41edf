/// <summary>
/// Available server (types).
/// </summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer,
}

/// <summary>
/// Friend lookup options; a plain enum with implicit values starting at 0.
/// </summary>
public enum FindFriendsOptions
{
    None,
    ActiveRoom,
    OnlineAndInactiveRoom,
    OnlyOnlineOfflineInLobby,
    InLobbyStateFilter,
    RndJoinFindActive,
    RndJoinFindOrCreateActive,
}

/// <summary>
/// Verbosity grows with value: ErrorsOnly 0, Informational 1, Full 2.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

/// <summary>Options for optimized Photon serialization of transforms</summary>
public enum OnSerializeTransform
{
	OnlyPosition, // 0
	OnlyRotation, // 1
	OnlyScale, // 2
	PositionAndRotation, // 3
	All // 4
}

/// <summary>Options for optimized Photon serialization of rigidbodies</summary>
public enum OnSerializeRigidBody
{
	OnlyVelocity, // 0
	OnlyAngularVelocity, // 1
	/// <summary>
	/// All follows as 2.
	/// </summary>
	All
}


public enum PhotonTargets
{
    /// <summary>
    /// The ViaServer variants route through the server, and delivery includes the sender.
    /// </summary>
    All,
    Others,
    MasterClient,
    /// <summary>
    /// Buffered variants stay in the room for players who join later.
    /// </summary>
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}


public enum EventCaching
{
    /// <summary>
    /// Explicit hex values; 0x08 and 0x09 are unused, and the slice codes start at 0x0A.
    /// </summary>
    DoNotCache = 0x00,
    MergeCache = 0x01,
    ReplaceCache = 0x02,
    RemoveCache = 0x03, // UO --> only they can remove the entrie (and set a new value)
    AddToRoomCache = 0x04, // SO --> entries get added or overridden by id (code) or removed
    AddToRoomCacheGlobal = 0x05, // MS --> as with the "adding" cache modes, it's restricted to the server-side
    RemoveFromRoomCache = 0x06, // for event and op RoomProperties
    RemoveFromRoomCacheForActorsLeft = 0x07, // cleans up when actors leave a room. key for roomcache is Actor.ID, value is the "property" that gets removed. Capacity is same as actors capacity
    SliceIncreaseIndex = 0x0A, // !< this is like a command, it replaces the complete cache with a new value and increases the index by one
    SliceSetIndex = 0x0B, // !< this is like a command, it replaces the complete cache with a new value and sets the index to the one provided
    SlicePurgeIndex = 0x0C, // !< this is like a command, it replaces the complete cache with a new value and sets the index to the one provided
    SlicePurgeUpToIndex = 0x0D // !< this is like a command, it replaces the complete cache with a new value and sets the index to the one provided
}

/// <summary>
/// Explicit placement ids, passed as the placement to ad-driven chest requests; None is 0.
/// </summary>
public enum VideoAdInGame
{
    None = 0,
    QuestProgress = 1,
    UpgradePopupProgress = 2,
    RecommendationProgress= 3,
    PostcombatDoubleReward = 4,
    PostcombatPopupIncreaseReward = 5,
    GachaOpenChest = 6,
    RegularChestSkip = 7,
    BattleChestIncreaseReward = 8,
    PostcombatBattleChestTabReward = 9,
    SimpleAd = 10
}
