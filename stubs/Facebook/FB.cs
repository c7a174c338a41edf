// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity). It initialises but is never
// logged in: login, share and app requests answer cancelled, Graph API calls answer an error,
// canvas payments answer unpaid (cancelled), app links are empty and app events are dropped.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		IList<object> ResultList { get; }
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
		string TargetUrl { get; }
		string Ref { get; }
		IDictionary<string, object> Extras { get; }
	}

	public interface IPayResult : IResult
	{
		long ErrorCode { get; }
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}

	public class AccessToken
	{
		/// <summary>The token of the logged-in user; nobody logs in here, so it stays null.</summary>
		public static AccessToken CurrentAccessToken { get; private set; }

		public string UserId { get; private set; }
	}

	public static class Utilities
	{
		public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}

		/// <summary>
		/// logWarning is ignored: a missing key or a value of another type quietly gives
		/// default(T), where the Facebook SDK logs a warning.
		/// </summary>
		public static T GetValueOrDefault<T>(this IDictionary<string, object> dictionary, string key, bool logWarning = true)
		{
			T value;
			TryGetValue(dictionary, key, out value);
			return value;
		}
	}

	/// <summary>One answer of the stand-in SDK, of whichever result kind the caller waits for.</summary>
	internal sealed class Result : ILoginResult, IGraphResult, IAppLinkResult, IPayResult, IShareResult, IAppRequestResult
	{
		public Result(string error, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = new Dictionary<string, object>();
			RawResult = string.Empty;
			if (cancelled)
				ResultDictionary["cancelled"] = true;
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public AccessToken AccessToken { get { return null; } }
		public IList<object> ResultList { get { return new List<object>(); } }
		public string Url { get { return null; } }
		public string TargetUrl { get { return null; } }
		public string Ref { get { return null; } }
		public IDictionary<string, object> Extras { get { return new Dictionary<string, object>(); } }
		public long ErrorCode { get { return 0; } }
		public string PostId { get { return null; } }
		public string RequestID { get { return null; } }
		public IEnumerable<string> To { get { return new string[0]; } }
	}

	public static class FB
	{
		private const string NotLoggedIn = "An active access token must be used to query information about the current user.";

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			// onInitComplete runs before Init returns; the Facebook SDK calls it later, once its
			// platform code has loaded.
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}

		/// <summary>
		/// Nothing here checks that Init has run, while the Facebook SDK throws when its calls are
		/// made before FB.Init.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			callback?.Invoke(new Result(null, true));
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			callback?.Invoke(new Result(NotLoggedIn, false));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			callback?.Invoke(new Result(null, true));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
			Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			callback?.Invoke(new Result(null, true));
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			callback?.Invoke(new Result(null, false));
		}

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				callback?.Invoke(new Result(null, false));
			}
		}

		public static class Canvas
		{
			/// <summary>Every payment answers unpaid: the payer cancels.</summary>
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
				int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
				FacebookDelegate<IPayResult> callback = null)
			{
				callback?.Invoke(new Result("User canceled the payment", true));
			}
		}
	}
}
