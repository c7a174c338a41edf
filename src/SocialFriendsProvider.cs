/*
 * Supplies friend identities from the platform social network. LoadFriends returns a holder; if
 * the player is not signed in socially, the error is delivered through that holder. Otherwise it
 * asks Social.localUser to load friends and tags each friend id with GCManager.SocialName(). The
 * provider subscribes to authentication success when constructed and unsubscribes in OnDispose.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using BattleMechs.Client.Message;

public class SocialFriendsProvider : IFriendsProvider, Game.Mail.IMailSubscriber<GCManager.SocialAuthenticateSuccessMessage>
{
    public SocialFriendsProvider()
    {
        Game.Mail.MailMessenger.Subscribe<GCManager.SocialAuthenticateSuccessMessage>(this);
    }

    #region IFriendsProvider implementation

    public bool IsAccessible { get { return Player.isLoggedInSocial; } }

    public string IdentityType { get { return GCManager.SocialName(); } }

    public FriendType FriendType { get { return global::FriendType.PlatformSocialFriend; } }

    public void OnDispose()
    {
        Game.Mail.MailMessenger.Unsubscribe<GCManager.SocialAuthenticateSuccessMessage>(this);
    }

    #endregion

    #region IMailSubscriber

    public void MailReceived(GCManager.SocialAuthenticateSuccessMessage message)
    {

    }

    #endregion

    public Game.Core.Holder LoadFriends(Action<List<Identity>> onSuccess, Action onError)
    {
        Game.Core.Holder holder = new Game.Core.SimpleHolder();
        // A signed-out player still produces an answer (the error), so FriendsManager counts this
        // provider as finished.
        if(Player.isLoggedInSocial == false)
        {
            Scripts.Utils.HolderExtensions.SafeDeliver(holder, onError);
        }
        else
        {
            Social.localUser.LoadFriends((bool loadResult) =>
            {
                // Results for a holder that is no longer valid are dropped; otherwise the holder
                // is released, so it serves one answer only.
                if(Scripts.Utils.HolderExtensions.SafeCheck(holder) == false)
                {
                    return;
                }

                Scripts.Utils.HolderExtensions.SafeRelease(holder);

                if(loadResult == true)
                {
                    List<Identity> response = new List<Identity>();
                    // A successful load with no friends array yields an empty list rather than an
                    // error.
                    if(Social.localUser.friends != null)
                    {
                        for(int i = 0; i < Social.localUser.friends.Length; ++i)
                        {
                            UnityEngine.SocialPlatforms.IUserProfile friend = Social.localUser.friends[i];
                            response.Add(new Identity(GCManager.SocialName(), friend.id));
                        }
                    }
                    Scripts.Utils.Extensions.SafeInvoke(onSuccess, response);
                }
				
				// A failed platform load reports the error instead of a list.
				if(loadResult == false)
				{
					Scripts.Utils.Extensions.SafeInvoke(onError);	
				}
            });
        }
        return holder;
    }
}
