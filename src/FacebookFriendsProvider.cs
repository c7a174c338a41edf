/*
 * Supplies the logged-in user's Facebook friends as identities by querying the Graph API one page
 * at a time. LoadFriends checks login and the user_friends permission, then starts a chain of
 * requests that all append to one shared list. Each response either follows the paging link to the
 * next page or delivers the finished list, always through the returned holder's SafeDeliver.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Facebook.Unity;
using Game.Core;
using Scripts.Utils;

public class FacebookFriendsProvider : IFriendsProvider
{
    /// <summary>
    /// Page size requested for the first page through the limit parameter.
    /// </summary>
    private const int MaxElementsCountPerPage = 100;

    public bool IsAccessible
    {
        get { return FB.IsLoggedIn; }
    }

    public string IdentityType
    {
        get { return "Facebook"; }
    }

    public FriendType FriendType
    {
        get { return FriendType.FacebookFriend; }
    }

    public void OnDispose()
    {
    }

    public Holder LoadFriends(System.Action<List<Identity>> onSuccess, System.Action onError)
    {
        // Failures before any request call onError synchronously and return null instead of a
        // holder.
        if (!FB.IsLoggedIn)
        {
            if (onError != null)
            {
                onError();
            }

            return null;
        }

        // Only an explicit False permission status blocks the load; any other status goes ahead.
        if (MenuContext.FacebookService == null || MenuContext.FacebookService.GetPermissionStatus("user_friends") == FacebookService.PermissionStatus.False)
        {
            if (onError != null)
            {
                onError();
            }

            return null;
        }

        List<Identity> result = new List<Identity>();
        Holder holder = new SimpleHolder();
        SendRequestForFriends(onSuccess, onError, holder, result, string.Format("me/friends?fields=id&limit={0}", MaxElementsCountPerPage));

        return holder;
    }

    private void SendRequestForFriends(System.Action<List<Identity>> onSuccess,
            System.Action onError, Holder holder, List<Identity> fetchedFriends, string query)
    {
        FB.API(
            query, HttpMethod.GET,
            delegate(IGraphResult res)
            {
                if (res.Error != null)
                {
                    holder.SafeDeliver(onError);
                    return;
                }

                object result;
                // A response without data counts as an error. An empty data page adds nothing but
                // still has its paging checked.
                if (res.ResultDictionary.TryGetValue("data", out result))
                {
                    List<object> friends = (List<object>)result;

                    if (friends != null && friends.Count > 0)
                    {
                        for (int i = 0; i < friends.Count; i++)
                        {
                            Dictionary<string, object> friend = (Dictionary<string, object>)friends[i];
                            // Each friend entry is cast to a dictionary, and its id string becomes
                            // a Facebook identity.
                            fetchedFriends.Add(new Identity(IdentityType, (string)friend["id"]));
                        }
                    }
                }
                else
                {
                    holder.SafeDeliver(onError);
                    return;
                }

                // handling paging
                Dictionary<string, object> paging;
                // The paging next value is passed unchanged as the query for the next request.
                if (Utilities.TryGetValue(res.ResultDictionary, "paging", out paging) && paging.ContainsKey("next"))
                {
                    SendRequestForFriends(onSuccess, onError, holder, fetchedFriends, paging["next"].ToString());
                }
                else
                {
                    // The list is delivered once, after the last page. An error on a later page
                    // calls onError, and the friends gathered so far are not delivered.
                    holder.SafeDeliver(() => { onSuccess.SafeInvoke(fetchedFriends); });
                }
            });
    }
}
