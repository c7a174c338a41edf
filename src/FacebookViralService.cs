/*
 * Keeps the list of Facebook friends who can be invited. It reloads that list when permissions
 * change or the user logs out, which it learns through mail subscriptions set in Begin and removed
 * in End. Each reload pages through Graph results and posts FacebookInvitableFriendsUpdated when
 * the last page arrives. It also shows a one-time login popup at a set level, sends app requests,
 * fetches a profile by id and reports the login and permission state.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using UnityEngine;
using System.Linq;
using Facebook.Unity;
using Scripts.Utils;

public class FacebookViralService : Service, IMailSubscriber<FacebookPermissionsUpdated>, IMailSubscriber<FacebookLinkChangedMailMessage>, IMailSubscriber<FacebookLoggedOut>
{
	/// <summary>
	/// NoPermission means logged in without user_friends granted; Unknown permission status counts
	/// as not granted.
	/// </summary>
	public enum State
	{
		NoLogin,
		NoPermission,
		Ok
	}

	private readonly List<FacebookUserInfo> _invitableFriends = new List<FacebookUserInfo>();
	/// <summary>
	/// True from ReloadInvitableFriends until the last page arrives or a response has no paging
	/// data.
	/// </summary>
	private bool _loadingInProgress;
	/// <summary>
	/// Sent as the limit parameter of the first page query only; later pages use the server's next
	/// URL as given.
	/// </summary>
	private const int DownloadPageSize = 25;

	#region Service implementation

	public override void Begin()
	{
		MailMessenger.Subscribe<FacebookPermissionsUpdated>(this);
		MailMessenger.Subscribe<FacebookLinkChangedMailMessage>(this);
		MailMessenger.Subscribe<FacebookLoggedOut>(this);
		Player.playerLevelUpEvent += OnPlayerLevelUp;
	}

	private const int LevelToShowFacebookPopup = 5;

	/// <summary>
	/// Handle of the deferred popup action, stopped in End so the popup cannot appear after the
	/// service ends.
	/// </summary>
	Coroutine _wait;
	public override void End()
	{
		MailMessenger.Unsubscribe<FacebookPermissionsUpdated>(this);
		MailMessenger.Unsubscribe<FacebookLinkChangedMailMessage>(this);
		MailMessenger.Unsubscribe<FacebookLoggedOut>(this);
		Player.playerLevelUpEvent -= OnPlayerLevelUp;
		if (_wait != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_wait);
			_wait = null;
		}
	}

	private const string LoginPopupIsShownTag = "FbLoginPopupIsShown";

	/// <summary>
	/// Persisted in PlayerPrefs; setting false deletes the key, so the getter falls back to 0.
	/// </summary>
	public bool LoginPopupIsShown
	{
		get
		{
			return PlayerPrefs.GetInt(LoginPopupIsShownTag, 0) != 0;
		}

		set
		{
			if (value)
			{
				PlayerPrefs.SetInt(LoginPopupIsShownTag, 1);
			}
			else
			{
				PlayerPrefs.DeleteKey(LoginPopupIsShownTag);
			}
		}
	}

	public void MailReceived(FacebookPermissionsUpdated message)
	{
		ReloadInvitableFriends();
	}

	public void MailReceived(FacebookLoggedOut message)
	{
		ReloadInvitableFriends();
	}

	public void MailReceived(FacebookLinkChangedMailMessage message)
	{
		// Light player info is reloaded only for a link message that carries a non-empty
		// ReferralType.
		if (message.IsLinked && !string.IsNullOrEmpty(message.ReferralType))
		{
			Player.LoadLightInfo(null, null);
		}
	}

	/// <summary>
	/// The popup is shown once ever: only if not shown before, the squad feature is enabled, the
	/// level is exactly 5 and Facebook is not logged in. It is deferred to the end of the frame,
	/// and the flag is stored when it shows.
	/// </summary>
	private void OnPlayerLevelUp()
	{
		if (LoginPopupIsShown || !Player.DreamSquadIsEnabled)
		{
			return;
		}

		if (Player.level != LevelToShowFacebookPopup || FB.IsLoggedIn)
		{
			return;
		}

		_wait = ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() =>
		{
			LoginPopupIsShown = true;
			GameUI.FacebookNeedToLoginPopup.Create();
		});
	}

	public List<FacebookUserInfo> GetInvitableFriends(Predicate<FacebookUserInfo> match)
	{
		// Without a match, the live list itself is returned, and the next reload clears it.
		return match != null ? _invitableFriends.FindAll(match) : _invitableFriends;
	}

	public void ReloadInvitableFriends(bool force = false)
	{
		// A load already running is not started again unless forced.
		if (_loadingInProgress && !force)
		{
			return;
		}
		_loadingInProgress = true;
		// Cleared before the first request so that pages accumulate from empty.
		_invitableFriends.Clear();
		RequestInvitableFriends();
	}

	protected void OnLoginFailed()
	{
		_loadingInProgress = false;
	}

	protected void RequestInvitableFriends()
	{
		RequestInvitableFriends(string.Empty);
	}

	private void RequestInvitableFriends(string query)
	{
		if (string.IsNullOrEmpty(query))
		{
			query = string.Format("me/invitable_friends?fields=id,name,picture&limit={0}", DownloadPageSize);
		}

		FB.API(query, HttpMethod.GET, OnRequestInvitableFriendsResult);
	}

	/// <summary>
	/// Each data entry must have name, id and picture.data.url, which are cast directly. If paging
	/// has a next URL, that URL is requested. If paging has no next, the update message is posted
	/// and loading ends. If there is no paging at all, loading ends without a message.
	/// </summary>
	private void OnRequestInvitableFriendsResult(IGraphResult res)
	{
		Debug.LogFormat("[FacebookViralService] invitable friends result: [{0}][{1}]", res.RawResult, res.Error);
		object dataValue;
		if (res.ResultDictionary.TryGetValue("data",out dataValue))
		{
			var data = (List<object>)dataValue;
			if (data != null && data.Count > 0)
			{
				for (int i = 0; i < data.Count; i++)
				{
					var entry = (Dictionary<string, object>)data[i];
					var name = (string)entry["name"];
					var token = (string)entry["id"];
					var picture = (Dictionary<string, object>)entry["picture"];
					var pictureData = (Dictionary<string, object>)picture["data"];
					var pictureUrl = (string)pictureData["url"];

					var info = new FacebookUserInfo
					{
						InviteToken = token,
						Name = name,
						AvatarUrl = pictureUrl
					};

					_invitableFriends.Add(info);
				}
			}
		}

		Debug.LogFormat("[FacebookViralService] fetched invitable friends count = [{0}]", _invitableFriends.Count);

		Dictionary<string, object> paging;
		if (Facebook.Unity.Utilities.TryGetValue(res.ResultDictionary, "paging", out paging))
		{
			if (paging.ContainsKey("next"))
			{
				RequestInvitableFriends(paging["next"].ToString());
			}
			else
			{
				Game.Mail.MailMessenger.AddMessageToInbox(new FacebookInvitableFriendsUpdated());
				_loadingInProgress = false;
			}
		}
		else
		{
			_loadingInProgress = false;
		}
	}

	#endregion

	/// <summary>
	/// The holder is checked and then released, so only the first callback is delivered, and only
	/// while the caller keeps the holder. The "to" field may be a string or a list; "12,34" becomes
	/// ["12","34"].
	/// </summary>
	public Holder SendAppRequest(
		List<string> tokensList, 
		string message,
		string title, 
		Action<List<string>> OnSuccess, 
		Action OnFail,
		Action OnCancel)
	{
		var holder = new SimpleHolder();
		FB.AppRequest(message: message,
			to: tokensList,
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: string.Empty,
			title: title,
			callback: result =>
		{
			Debug.LogFormat("[FacebookViralService] apprequest friends result: [{0}][{1}]", result.RawResult, result.Error);
			if (!Holder.SafeCheck(holder))
			{
				return;
			}
			Holder.SafeRelease(ref holder);
			if (result.Error == null && !result.Cancelled)
			{
				var successTokens = new List<string>();
				object toValue;
				if (result.ResultDictionary.TryGetValue("to",out toValue))
				{
					var tokenStr = toValue as string;
					if (tokenStr != null)
					{
						successTokens = tokenStr.Split(',').ToList();
					}
					else
					{
						var tokenList = (List<object>)toValue;
						foreach (var elem in tokenList)
						{
							successTokens.Add((string)elem);
						}
					}
				}
				OnSuccess.SafeInvoke(successTokens);
			}
			else if (result.Cancelled)
			{
				OnCancel.SafeInvoke();
			}
			else if (result.Error != null)
			{
				OnFail.SafeInvoke();
			}
		});
		return holder;
	}

	public Holder RequestFbInfoById(string id, Action<FacebookUserInfo> onSuccess, Action onFail = null)
	{
		var holder = new SimpleHolder();

		var queryString = string.Format("{0}?fields=name,picture", id);
		FB.API(queryString, HttpMethod.GET, result =>
		{
			Debug.LogFormat("[FacebookViralService] request fb info by id result: [{0}][{1}]", result.RawResult, result.Error);
			// Callbacks run only while the holder is live, and the holder is released after either
			// branch.
			if (!string.IsNullOrEmpty(result.Error))
			{
				if (Holder.SafeCheck(holder))
				{
					onFail.SafeInvoke();
				}
			}
			else
			{
				// The response must contain name and picture.data.url, which are cast without
				// checks.
				var dataDic = (Dictionary<string, object>)result.ResultDictionary;
				var name = (string)dataDic["name"];
				var picture = (Dictionary<string, object>)dataDic["picture"];
				var pictureData = (Dictionary<string, object>)picture["data"];
				var pictureUrl = (string)pictureData["url"];
				var info = new FacebookUserInfo
				{
					Name = name,
					AvatarUrl = pictureUrl,
					Id = id,
					InviteToken = string.Empty
				};
				if (Holder.SafeCheck(holder))
				{
					onSuccess.SafeInvoke(info);
				}
			}
			Holder.SafeRelease(ref holder);
		});
		return holder;
	}

	/// <summary>
	/// An uninitialized SDK and a logged-out user both map to NoLogin.
	/// </summary>
	public State GetCurrentState() {
		if (!FB.IsInitialized) {
			return State.NoLogin;
		}
		if (!FB.IsLoggedIn) {
			return State.NoLogin;
		}
		if (!MenuContext.FacebookService.HasPermission(FacebookService.PkUserFriends)) {
			return State.NoPermission;
		}
		return State.Ok;
	}
}
