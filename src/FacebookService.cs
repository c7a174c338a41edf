/*
 * Connects the game to the Facebook SDK and to the game server's identity records. Begin
 * initializes or activates the SDK; once the player is loaded it reads deferred app links and
 * checks that the Facebook identity is linked to this player. LoginFacebook signs in with read
 * permissions and then links the identity on the server through LinkFacebookToProfile.
 * LogoutFacebook removes the server identity before LogoutCoroutine signs out locally. The static
 * _inLoginFlow flag, the PlayerPrefs "was logged" flag and Holder objects coordinate these async
 * callbacks, and MailMessenger messages announce each state change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Game.Core;
using GameUI;
using Game.Localization;
using UnityEngine;
using Scripts.Utils;
using Facebook.Unity;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using MiniJSON;

public class FacebookService : Service
{
	/// <summary>
	/// Unknown is returned while no permission data is loaded, or when a status string is neither
	/// granted nor declined.
	/// </summary>
	public enum PermissionStatus
	{
		Unknown,
		True,
		False
	}

	#region Public Fields
	public string FacebookName;
	public string FacebookLocale;
	#endregion

	#region Private Fields
	/// <summary>
	/// LoginFacebook uses this list unless RequireFriendsPermission was called beforehand, in which
	/// case the friends list is used once.
	/// </summary>
	private List<string> _defaultPermissions = new List<string> { "public_profile" };

	private List<string> _defaultPermissionsWithFriends = new List<string> { "public_profile", PkUserFriends };

	/// <summary>
	/// Kept so that a new logout or End can stop a logout that is still waiting.
	/// </summary>
	private Coroutine _logoutCoroutine;
	//request holders
	private Holder _friendsHolder = null;
	private Holder _loginHolder = null;
	private Holder _linkHolder = null;
	private Holder _profileHolder = null;
	private Holder _sendSubscribtionHolder = null;
	private Holder _pageLikeInfoHolder = null;

	/// <summary>
	/// Status strings as returned by the /me/permissions Graph request, compared in
	/// GetPermissionStatus.
	/// </summary>
	private const string PV_DP = "declined";
	private const string PV_GP = "granted";
	#endregion
	#region Protected Fields

	/// <summary>
	/// Static, so it is shared by every instance. It is set when LoginFacebook starts and cleared
	/// on failure, cancel or link completion. While set, CheckLinkingResult and
	/// ShowForceLogoutNotification do nothing.
	/// </summary>
	static bool _inLoginFlow = false; // external blocker for facebook status
	#endregion
	#region Properties

	/// <summary>
	/// Permission name mapped to its status string. It is null until LoadPermissions succeeds and
	/// set back to null by LogoutCoroutine.
	/// </summary>
	protected Dictionary<string, string> UserPermissions { get; private set; }

	public static BattleMechs.Client.Message.Identity FacebookIdentity
	{
		// The user id is empty when not logged in, so the identity still carries its type.
		get { return new Identity(IdentityType, FB.IsLoggedIn ? Facebook.Unity.AccessToken.CurrentAccessToken.UserId : string.Empty); }
	}

	private static string SocialId
	{
		get { return FB.IsLoggedIn ? Facebook.Unity.AccessToken.CurrentAccessToken.UserId : string.Empty; }
	}

	public static bool IsLoggedIn
	{
		get
		{
			return FB.IsInitialized && FB.IsLoggedIn;
		}
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// Only sets a flag, which the next LoginFacebook call consumes and resets.
	/// </summary>
	public void RequireFriendsPermission() {
		_requestFriendPermision = true;
	}


	public override void Begin()
	{
		// Activation failures are swallowed so the rest of service startup continues.
		try
		{
			ActivateFacebook();
		}
		catch (Exception)
		{
		}
	}

	public override void End()
	{
		// Stopping the logout and releasing the holders drops callbacks that arrive after the
		// service has ended.
		if (_logoutCoroutine != null) {
			ApplicationContext.CoroutineRunner.Stop(_logoutCoroutine);
		}
		Holder.SafeRelease(ref _friendsHolder);
		Holder.SafeRelease(ref _loginHolder);
		Holder.SafeRelease(ref _linkHolder);
		Holder.SafeRelease(ref _sendSubscribtionHolder);
		Holder.SafeRelease(ref _pageLikeInfoHolder);
	}

	/// <summary>
	/// Player-dependent work waits for the player load; OnPlayerLoaded removes its own handler, so
	/// it runs once.
	/// </summary>
	protected void OnFacebookActivated()
	{
		if (Player.isLoaded)
		{
			OnPlayerLoaded();
		}
		else
		{
			Player.playerLoadedEvent += OnPlayerLoaded;
		}
		Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookActivated());
	}
	private void OnApplinkGot(IAppLinkResult res) {
	}
	/// <summary>
	/// The raw result is JSON. Its target_url is registered as a referral link, and the source
	/// parameter inside that URL is reported to analytics.
	/// </summary>
	private void OnDefferedAppLinkGot(IAppLinkResult res) {
		if (!string.IsNullOrEmpty(res.RawResult)) {
			string url = GetTargeturl(res.RawResult);
			if (!string.IsNullOrEmpty(url)) {
				RestApiClient.PlayerResource.AddReferralLink(url, () => { }, null);
			}

			string source = GetSource(res.RawResult);
			if (!string.IsNullOrEmpty(source)) {
				AnalyticsUtils.TrackInstallByFbPost(source);
			}
		}
	}
	string GetTargeturl(string applink) {
		// A result that is not a JSON object yields an empty string.
		Dictionary<string, object> aD = Json.Deserialize(applink) as Dictionary<string, object>;
		if (aD == null) {
			return string.Empty;
		}
		string url = string.Empty;
		Facebook.Unity.Utilities.TryGetValue<string>(aD, "target_url", out url);
		return url;
	}
	/// <summary>
	/// The URL is unescaped before matching. For a decoded URL containing
	/// "source=post42&amp;ref=x", the match is "source=post42" and "post42" is returned. At least
	/// two characters must follow "source=", so "source=a" returns empty.
	/// </summary>
	string GetSource(string applink) {
		string url = GetTargeturl(applink);
		if (string.IsNullOrEmpty(url)) {
			return string.Empty;
		}
		url = Uri.UnescapeDataString(url);

		string prefix = "source=";
		string pattern = string.Format("{0}[a-z,A-Z,0-9]\\w+", prefix);
		string value = Regex.Match(url, pattern).Value;
		if (string.IsNullOrEmpty(value)) {
			return string.Empty;
		}
		string source = value.Substring(prefix.Length);
		return source;
	}

	private void OnPlayerLoaded()
	{
		// Unsubscribed first so that later player loads do not repeat the app-link requests.
		Player.playerLoadedEvent -= OnPlayerLoaded;

		FB.GetAppLink(OnApplinkGot);
		FB.Mobile.FetchDeferredAppLinkData(OnDefferedAppLinkGot);
		if (FB.IsLoggedIn)
		{
			if (!_inLoginFlow)
			{
				CheckLinking();
			}
		}
		else if (PlayerPrefs.HasKey(_wasFbLoggedLastRun) && PlayerPrefs.GetInt(_wasFbLoggedLastRun) == 1)
		{
			RememberAsNotLogged();
			ShowForceLogoutNotification();
		}

	}

	/// <summary>
	/// Asks the server which player owns this Facebook identity; additional is passed on as
	/// simulateLoginAfterCheck.
	/// </summary>
	private void CheckLinking(bool additional = false)
	{
		_friendsHolder = RestApiClient.FriendResource.Find(identities: new List<Identity>(){FacebookIdentity},
			onOk: f =>
		{
			CheckLinkingResult(f, additional);
		},
			onError: null);
	}

	public void AdditionalCheckLinking()
	{
		if (FB.IsLoggedIn)
		{
			CheckLinking(additional: true);
		}
	}

	/// <summary>
	/// If no player owns the identity, the conflict popup gets null; if another player owns it, the
	/// popup gets that Friend. When the owner is this player and simulateLoginAfterCheck is set,
	/// the result is treated as a finished login: flag, permissions and link message.
	/// </summary>
	private void CheckLinkingResult(Collection<Friend> result, bool simulateLoginAfterCheck)
	{
		if (_inLoginFlow)
			return;

		if (result != null && result.Count > 0)
		{
			bool theSame = string.Equals(result[0].playerId, Player.id);
			if (!theSame)
			{
				GameUI.FacebookConflictPopup.Create(result[0]);
			}
			else if (simulateLoginAfterCheck)
			{
				RememberAsLogged();
				LoadPermissions();
				Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookLinkChangedMailMessage(true, string.Empty));
			}
		}
		else
		{
			GameUI.FacebookConflictPopup.Create(null);
		}
	}

	/// <summary>
	/// When the SDK is not initialized, activation is started, onFailed is called at once and null
	/// is returned. Otherwise the returned holder gates onSuccess, which runs only after the server
	/// link succeeds.
	/// </summary>
	public Holder LoginFacebook(Action onSuccess, Action onFailed, Action onCancelled = null)
	{
		if (!FB.IsInitialized)
		{
			ActivateFacebook();
			onFailed.SafeInvoke();
			return null;
		}

		_inLoginFlow = true;
		_loginHolder = new SimpleHolder();

		Holder outerHolder = new SimpleHolder();
		var permissionsToRequest = _defaultPermissions;
		if (_requestFriendPermision)
		{
			permissionsToRequest = _defaultPermissionsWithFriends;
			_requestFriendPermision = false;
		}

		FB.LogInWithReadPermissions(permissionsToRequest, result =>
			{
				if (!FB.IsLoggedIn)
				{
					// A logged-out result that is not a plain cancel counts as a failure;
					// CheckErrorResponse may force a logout first.
					if (result.Error != null || !result.Cancelled)
					{
						CheckErrorResponse(result);
						_loginHolder.SafeDeliver(onFailed);
						_inLoginFlow = false;
						return;
					}
				}

				if (result.Cancelled)
				{
					_inLoginFlow = false;
					// onCancelled is called directly, not through a holder.
					if (onCancelled != null)
					{
						onCancelled();
					}
					return;
				}

				// If End has released _loginHolder, the service is gone and the flow stops here.
				if (!Holder.SafeCheck(_loginHolder)) return;

				// Delivering through outerHolder lets the caller suppress onSuccess by releasing
				// the returned holder.
				Action actionToInvoke = () => outerHolder.SafeDeliver(onSuccess);

				Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookLoggedIn());

				LinkFacebookToProfile(actionToInvoke, onFailed);
			});
		return outerHolder;
	}

	/// <summary>
	/// Only an error whose type is OAuthException, as in {"error":{"type":"OAuthException"}},
	/// triggers a logout with the alarm popup. Other errors leave the session untouched.
	/// </summary>
	private void CheckErrorResponse(IResult result) {
		if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("error")) {
			object errorValue;
			result.ResultDictionary.TryGetValue("error", out errorValue);
			IDictionary<string, object> errorValueDic = errorValue as IDictionary<string, object>;
			object type = null;
			if (errorValueDic != null && errorValueDic.TryGetValue("type", out type)
				&& _authExceptionTag.Equals(type.ToString())) {
				// token invalid: logout
				LogoutFacebook(null, null, true);
			}
		}
	}
	private const string _wasFbLoggedLastRun = "FB_WAS_LOGGED";
	private const string _authExceptionTag = "OAuthException";

	/// <summary>
	/// The server identity is removed first. PlayerNotFound is treated as already unlinked, so the
	/// local logout still proceeds; any other error calls onFail and keeps the session.
	/// </summary>
	public Holder LogoutFacebook(Action onSuccess, Action onFail = null, bool showAlarmDialogue = false)
	{
		RestApiClient.IdentityResource.Remove(identity: FacebookIdentity,
			onOk: () =>
			{
				StartLogout(onSuccess, showAlarmDialogue);
			},
			onError: (status, code, message) =>
			{
				if (code == ResponseError.PlayerNotFound)
				{
					StartLogout(onSuccess, showAlarmDialogue);
				}
				else
				{
					onFail.SafeInvoke();
				}
			});

		return new SimpleHolder();
	}

	const string _logoutDialogueLocalizationTag = "error/fb_forced_logout";

	/// <summary>
	/// A logout that is already running is stopped and replaced, so only the newest onSuccess is
	/// called.
	/// </summary>
	private void StartLogout(Action onSuccess, bool showAlarmDialogue)
	{
		if (showAlarmDialogue)
		{
			ShowForceLogoutNotification();
		}
		Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookLinkChangedMailMessage(false, string.Empty));
		if (_logoutCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_logoutCoroutine);
		}
		_logoutCoroutine = ApplicationContext.CoroutineRunner.Start(LogoutCoroutine(onSuccess));
	}

	private void ShowForceLogoutNotification()
	{
		if (_inLoginFlow)
		{
			return;
		}
		GameUI.UniversalPopup.Create(
			new GameUI.UniversalPopupParameters()
			{
				MainText = Localization.GetText(_logoutDialogueLocalizationTag, false),
				HideButton = true
			},
			null
		);
	}

	/// <summary>
	/// OnPlayerLoaded reads this flag on the next run to spot a lost session.
	/// </summary>
	private void RememberAsLogged()
	{
		PlayerPrefs.SetInt(_wasFbLoggedLastRun, 1);
	}

	private void RememberAsNotLogged()
	{
		PlayerPrefs.SetInt(_wasFbLoggedLastRun, 0);
	}

	/// <summary>
	/// A cached name is passed to onGotName at once. The Graph request is made either way and
	/// refreshes FacebookName and FacebookLocale, with delivery gated by the returned holder.
	/// </summary>
	public Holder LoadMyName(Action<string> onGotName, Action onError)
	{
		Holder outerHolder = new SimpleHolder();
		if (!string.IsNullOrEmpty(FacebookName))
		{
			if (onGotName != null)
			{
				onGotName(FacebookName);
			}
		}
		if (!FB.IsLoggedIn)
		{
			if (onError != null)
			{
				onError();
			}
		}
		FB.API("/me?fields=name,locale", HttpMethod.GET, res =>
			{
				if (res.Error != null)
				{           
					CheckErrorResponse(res);
					// Failed to load name
					outerHolder.SafeDeliver(onError);
				}
				else
				{
					// Got name successfully
					object value;
					if (res.ResultDictionary.TryGetValue("name",out value))
					{
						FacebookName = value as string;
					}
					FacebookLocale = res.ResultDictionary.GetValueOrDefault<string>("locale", false);
					outerHolder.SafeDeliver(() =>
						{
							onGotName.SafeInvoke(FacebookName);
						});
				}
			});
		return outerHolder;
	}

	/// <summary>
	/// Before permissions load, every key gives Unknown; after loading, a missing key gives False.
	/// For example, {"user_friends":"declined"} gives False and "granted" gives True.
	/// </summary>
	public PermissionStatus GetPermissionStatus(string key)
	{
		string status = string.Empty;
		if (UserPermissions != null)
		{
			if (!UserPermissions.ContainsKey(key))
			{
				return PermissionStatus.False;
			}
			UserPermissions.TryGetValue(key, out status);
		}
		switch (status)
		{
		case PV_DP:
			return PermissionStatus.False;
		case PV_GP:
			return PermissionStatus.True;
		default:
			return PermissionStatus.Unknown;
		}
	}

	public bool HasPermission(string key)
	{
		return GetPermissionStatus(key) == PermissionStatus.True;
	}

	/// <summary>
	/// Each success replaces the whole dictionary and posts FacebookPermissionsUpdated.
	/// FacebookViralService reloads invitable friends on that message.
	/// </summary>
	private void LoadPermissions()
	{
		FB.API("/me/permissions?fields=permission,status", HttpMethod.GET, res =>
			{
				if (res.Error == null)
				{
					object value;
					List<object> data = new List<object>();
					if (res.ResultDictionary.TryGetValue("data",out value))
					{
						data = value as List<object>;
					}
					UserPermissions = new Dictionary<string, string>();
					foreach (IDictionary entry in data)
					{
						UserPermissions[(string)entry["permission"]] = (string)entry["status"];
					}
					// Updated
					Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookPermissionsUpdated());
				}
				else
				{
					CheckErrorResponse(res);
				}
			});
	}

	public void LoadPageLikeInfo()
	{
		_pageLikeInfoHolder = new SimpleHolder();

		string queryString = string.Format("/me/likes/{0}", WarRobotFbPageId);
		FB.API(queryString, HttpMethod.GET, OnLoadPageLikeInfoResult);
	}

	private const string WarRobotFbPageId = "YOUR_FACEBOOK_PAGE_ID";

	/// <summary>
	/// The holder is released on the first result, so only one subscription is sent per
	/// LoadPageLikeInfo. The created_time of the first like entry is sent, and the request is
	/// marked disabled when none was found.
	/// </summary>
	private void OnLoadPageLikeInfoResult(IGraphResult result)
	{
		if (!Holder.SafeCheck(_pageLikeInfoHolder))
		{
			return;
		}

		Holder.SafeRelease(ref _pageLikeInfoHolder);

		if (result.Error != null)
		{
			return;
		}

		var createdTime = string.Empty;

		object data;

		if (result.ResultDictionary.TryGetValue("data",out data))
		{
			var list = (List<object>)data;
			if (list.Count > 0)
			{
				var dict = (Dictionary<string, object>)list[0];
				object value;
				if (dict.TryGetValue("created_time", out value))
				{
					createdTime = value.ToString();
				}
			}
		}

		_sendSubscribtionHolder = RestApiClient.IdentityResource.Subscribe(pageId: WarRobotFbPageId,
			identityType: IdentityType,
			time: createdTime,
			onOk: () =>
			{
				Holder.SafeRelease(ref _sendSubscribtionHolder);
			},
			onError: (status, code, message) =>
			{
				Holder.SafeRelease(ref _sendSubscribtionHolder);
			},
			disabled: string.IsNullOrEmpty(createdTime));
	}

	/// <summary>
	/// On success, the EULA state is reset, the link message carries the server id, permissions
	/// load, and the flag is stored before onSuccess. On error, the EULA service may handle the
	/// code and retry this whole method through repeatable; otherwise the SDK session is logged out
	/// so no unlinked login remains.
	/// </summary>
	public void LinkFacebookToProfile(Action onSuccess, Action onFailed)
	{
		var eulaService = ApplicationContext.EulaService;

		Action<BeanWithId> success = x =>
		{
			eulaService.Reset();
			Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookLinkChangedMailMessage(true, x.id));
			LoadPermissions();
			RememberAsLogged();
			onSuccess.SafeInvoke();
			_inLoginFlow = false;
		};

		ErrorCallback error = (status, code, message) =>
		{
			var repeatable = new Action(() =>
			{
				LinkFacebookToProfile(onSuccess, onFailed);
			});
			if (eulaService.ResolveMessage(code, message, repeatable))
			{
				return;
			}

			FB.LogOut();
			onFailed.SafeInvoke();
			_inLoginFlow = false;
		};

		_linkHolder = RestApiClient.IdentityResource.Add(FacebookIdentity, success, error);
	}

	// Logout for facebook
	IEnumerator LogoutCoroutine(Action onSuccess)
	{
		// The loop polls once per frame until the SDK reports logged out, and only then clears the
		// name, permissions and flag.
		FB.LogOut();
		while (FB.IsLoggedIn)
		{
			yield return new WaitForEndOfFrame();
		}
		FacebookName = string.Empty;
		UserPermissions = null;
		onSuccess.SafeInvoke();
		PlayerPrefs.SetInt(_wasFbLoggedLastRun, 0);
		Game.Mail.MailMessenger.AddMessageToInbox(new Game.Mail.FacebookLoggedOut());
	}
	#endregion
	#region Private methods

	/// <summary>
	/// An initialized SDK is activated at once; otherwise InitCallback continues after init.
	/// </summary>
	protected void ActivateFacebook()
	{
		if(!FB.IsInitialized)
		{
			FB.Init(InitCallback);
		}
		else
		{
			FB.ActivateApp();
			OnFacebookActivated();
		}
	}

	private void InitCallback()
	{
		// Nothing happens if init did not succeed, so OnFacebookActivated never runs without an
		// initialized SDK.
		if(FB.IsInitialized)
		{
			FB.ActivateApp();
			OnFacebookActivated();
		}
	}

	protected bool _requestFriendPermision = false;

	public const string IdentityType = "Facebook";
	public const string PkUserFriends = "user_friends";
	#endregion

	/// <summary>
	/// Logs in as the conflicting player and reloads on success. On any failure, the splash is
	/// hidden and a no-connection popup is shown whose action reloads the current player.
	/// </summary>
	private void CreateReloadConfirmationDialog(string gcId, string conflictedPlayerId)
	{
		MenuContext.CoreGameUI.ShowLoadingSplash(true);

		Player.LoginById(conflictedPlayerId,
			gcId,
			onSuccess: () =>
		{
			Player.isPlayerCreatedOnThisDevice = false;
			MenuContext.PushService.Register(false);
			Player.Reload();
		},
			onFail: failedReason =>
		{
			var reason = failedReason.reason;
			MenuContext.CoreGameUI.HideLoadingSplash();
			switch (reason)
			{
			case PlayerRequestFailReason.NoConnection:
				break;
			case PlayerRequestFailReason.ServerError:
				break;
			}

			ErrorPopup.CreateNoConnection(Player.Reload);
		});
	}
}
