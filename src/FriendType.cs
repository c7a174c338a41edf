using System;

/// <summary>
/// Where a friend comes from; a player found through several networks has several bits set.
/// </summary>
[Flags]
public enum FriendType
{
    Unknown = 0,
    FacebookFriend = 1,
    PlatformSocialFriend = 2
}
