/*
 * Logs the player in by posting a LoginMessage, built from the identity, device and locale values
 * kept in AbstractResource, to login/byidentity, along with a native-generated auth code made from
 * the player id and the message's timestamp string. On success the returned session and player ids
 * are written back into AbstractResource's shared state, then localization is loaded before
 * onSuccess is called. Local localization loads first and the caller is told as soon as it
 * finishes; a silent remote reload follows only when a manifest was fetched.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Game.Core;
using Game.Localization;
using Game.Integrity;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Config;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Extensions;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Auth;
using ZENRIVAN.NativeServices;

namespace BattleMechs.Client
{
	public class SessionResource : AbstractResource
	{
		/// <summary>
		/// Native entry point in the "cream" library; it returns a pointer to an ANSI string that
		/// GetCreamToken turns into a managed string.
		/// </summary>
		[DllImport("cream", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi, ThrowOnUnmappableChar = false, EntryPoint = "GenAuthCodeStr")]
		private static extern IntPtr GenAuthCodeStr(string data);

		public SessionResource() : base("login")
		{
		}

		public Holder Login(bool eulaChecked, Action<string, string> onSuccess, ErrorCallback onError)
		{
			var loginMessage = new LoginMessage();
			loginMessage.playerId = AbstractResource.PlayerId;
			loginMessage.identityId = AbstractResource.IdentityId;
			if (Auth.CurrentUser.InstallId != null)
			{
				loginMessage.InstallIds = new Collection<string> ();
				loginMessage.InstallIds.AddRange (Auth.CurrentUser.InstallId);
			}
			loginMessage.identityType = AbstractResource.IdentityType;
			loginMessage.pushId = AbstractResource.PushId;
			loginMessage.locale = global::Game.Localization.Localization.Language;
			loginMessage.store = AbstractResource.Store.ToString();
			// Round-trip ISO 8601 local time; this same string is also fed into authCode below, so
			// both use one value.
			loginMessage.dateTime = DateTime.Now.ToString("o");
			// The lowest bit of the timestamp is cleared and replaced by the integrity flag: for
			// example 1001 becomes 1000, then 1001 if IsGenuine returns true or stays 1000 if it
			// returns false.
			loginMessage.clientTime = (ServerTimeUtils.NowTimestamp() & (~0x1)) | (IntegrityCheck.IsGenuine() ? 1L : 0);
			loginMessage.EulaChecked = eulaChecked;
			loginMessage.device = PlatformManagement.CurrentDevice.DeviceName;
			loginMessage.Gpu = UnityEngine.SystemInfo.graphicsDeviceName;
			loginMessage.authCode = GetCreamToken (AbstractResource.PlayerId, loginMessage.dateTime);

			return DoPost<SessionMessage, LoginErrorMessage>("byidentity", loginMessage, 
				delegate(SessionMessage bean) 
				{
					AbstractResource.SessionId = bean.sessionId;

					// The server's player id replaces the local one before localization loads, so
					// requests made afterwards use it.
					AbstractResource.PlayerId = bean.playerId;
					InitializeLocalizations(bean.Configuration, () => { onSuccess.Invoke(bean.sessionId, bean.playerId); } );
				}, onError);
		}

		private static void InitializeLocalizations(ConfigurationMessage configuration, Action callback)
		{
			var localizationUrl = string.Empty;
			CustomLoadableContent localizationManifestContent = null;

		    // A missing configuration or an empty URL leaves the manifest null, and any exception
		    // while fetching it is swallowed, so login still completes with local localization
		    // only.
		    if (configuration != null && configuration.Localization != null)
		    {
		        localizationUrl = configuration.Localization.Url;
		    }

		    if (!string.IsNullOrEmpty(localizationUrl))
		    {
		        try
		        {
		            localizationManifestContent =
		                ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.LocalizationManifest.GetLocalizationManifestContent(localizationUrl);
		        }
		        catch (Exception)
		        {
		            // ignored
		        }
		    }

			// callback runs first inside the local-load handler, so onSuccess never waits for the
			// remote load started after it.
			global::Game.Localization.Localization.Initialize(localizationManifestContent, LoadMode.Local, response =>
			{
				callback.Invoke();

			    if (localizationManifestContent != null)
			    {
			        global::Game.Localization.Localization.Initialize(localizationManifestContent, LoadMode.Remote,
			            simpleResponse => { }, silent: true);
			    }
			},
				silent: true);
		}

		private static string GetCreamToken(string userId, string dateTime)
		{
			var ptr = GenAuthCodeStr("x" + userId + dateTime);
			// Marshal.PtrToStringAnsi returns null for a zero pointer, so authCode is null if the
			// native call returns none.
			return Marshal.PtrToStringAnsi(ptr);
		}
	}
}
