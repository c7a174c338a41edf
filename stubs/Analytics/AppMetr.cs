// Stand-in for the AppMetr analytics SDK (namespace Appmetr.Unity): accepts every call and
// drops what it is given.
using System.Collections.Generic;

namespace Appmetr.Unity
{
	public static class AppMetr
	{
		private static readonly string _instanceIdentifier = System.Guid.NewGuid().ToString("N");

		public static void Setup(string token, string authority, Dictionary<string, object> properties)
		{
		}

		public static void OnPause(bool pause)
		{
		}

		public static void Flush()
		{
		}

		public static string GetInstanceIdentifier()
		{
			return _instanceIdentifier;
		}

		public static void Identify(string userId)
		{
		}

		public static void AttachProperties(Dictionary<string, object> properties)
		{
		}

		public static void TrackSession(Dictionary<string, object> properties)
		{
		}

		public static void TrackLevel(int level)
		{
		}

		public static void TrackPayment(Dictionary<string, object> payment)
		{
		}

		public static void TrackState(Dictionary<string, object> state)
		{
		}

		public static void TrackEvent(string eventName)
		{
		}

		public static void TrackEvent(string eventName, Dictionary<string, object> properties)
		{
		}
	}
}
