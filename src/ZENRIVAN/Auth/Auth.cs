/*
 * Holds one shared LocalUser and reports when startup identification has finished. On load,
 * InternalInitialize asks an Android Java class for install and device ids through an
 * AndroidCallbackHandler. That callback fills CurrentUser and sets IsInitialized, whose setter
 * runs every queued OnInitialized handler once. Handlers added after that point run at once, so
 * each subscriber sees CurrentUser whichever comes first. SignIn and SignOut answer their
 * callbacks at once with an exception, and IsSignedIn returns false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZENRIVAN.Auth.Internal;
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace ZENRIVAN.Auth
{
  public static class Auth
  {
        private static Action<JObject> _signInHandler;
        private static bool _initialized;

        /// <summary>
        /// These are scope sets that can be passed to SignIn, and every set includes openid and
        /// profile.
        /// </summary>
        public static readonly string[] ScopeDefault = { "openid", "profile" };
        public static readonly string[] ScopeEmail = { "openid", "profile", "email" };
        public static readonly string[] ScopeGamesLite = { "https://www.googleapis.com/auth/games_lite", "openid", "profile" };
        public static readonly string[] ScopeGames = { "https://www.googleapis.com/auth/games", "openid", "profile" };

        public const string Version = "1.2.1";

        static Auth()
        {
          // CurrentUser is created in the static constructor, so it is never null, even before
          // initialization.
          CurrentUser = new LocalUser();
        }

        public static event Action<LocalUser> OnInitialized
        {
          add
          {
            // After initialization, a handler runs synchronously inside the += and is not stored,
            // so a later -= has nothing to remove.
            if (_initialized && value != null)
            {
              value(CurrentUser);
            }
            else
            {
              InternalInitialized += value;
            }
          }
          remove
          {
            InternalInitialized -= value;
          }
        }

        private static event Action<LocalUser> InternalInitialized;

        public static bool IsInitialized
        {
          get { return _initialized; }
          private set
          {
            // Only the change from false to true does anything. The handler list is cleared after
            // it fires, so each handler runs once and setting true again has no effect.
            if (value && !_initialized)
            {
              _initialized = true;
              if (InternalInitialized != null)
              {
                InternalInitialized(CurrentUser);
                InternalInitialized = null;
              }
            }
          }
        }

        public static LocalUser CurrentUser { get; private set; }

        [RuntimeInitializeOnLoadMethod]
        private static void InternalInitialize()
        {
          var idInitialized = false;
          var gmsInitialized = true;
          // The Java side replies through the proxy, and initialization completes only when this
          // callback runs. If the reply never comes, IsInitialized stays false and queued handlers
          // never fire.
          new AndroidJavaClass("com.solvovel.auth.InstallId").CallStatic("getInstallId", new AndroidCallbackHandler(result =>
          {
            var installIds = new List<string>();
            if (result != null && result["installId"] != null)
            {
              installIds.Add(result["installId"].ToString());
            }
            if (result != null && result["generatedId"] != null)
            {
              // The generated id is added only when no install id came back or it differs from the
              // install id. For example, installId "a" with generatedId "b" gives ["a","b"], while
              // "a" with "a" gives ["a"].
              if (installIds.Count == 0 || !installIds[0].Equals(result["generatedId"].ToString()))
              {
                installIds.Add(result["generatedId"].ToString());
              }
            }
            CurrentUser.InstallId = installIds.ToArray();
            if (result != null && result["androidId"] != null)
            {
              CurrentUser.AndroidId = result["androidId"].ToString();
            }
            idInitialized = true;
            IsInitialized = gmsInitialized && idInitialized;
          }));
        }

        public static void SignIn(string[] scopes, Action<LocalUser, Exception> callback)
        {
          callback(CurrentUser, new Exception("GPGS auth disabled by configuration"));
        }

        public static void SignOut(Action<Exception> callback)
        {
          callback(new Exception("GPGS auth disabled by configuration"));
        }

        public static bool IsSignedIn()
        {
          return false;
        }
    }
}
