namespace BattleMechs.Client.Message
{
    [System.Flags]
    public enum FriendType
    {
        Unknown = 0,
        FacebookFriend = 1,
        PlatformSocialFriend = 2,
    }
}
