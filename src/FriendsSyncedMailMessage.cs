/*
 * Immediate-notification mail posted after each friend sync; it holds the passed dictionary by
 * reference, not a copy.
 */
using Game.Mail;
using System.Collections.Generic;

public class FriendsSyncedMailMessage : MailMessage
{
    public Dictionary<string, SocialFriendInfo> Friends;

    public FriendsSyncedMailMessage(Dictionary<string, SocialFriendInfo> friends)
    : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FriendsSyncedMailMessage).ToString()))
    {
        Friends = friends;
    }
}
