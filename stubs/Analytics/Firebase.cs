// Stand-in for Firebase Analytics and Firebase Cloud Messaging as the native services library
// exposes them (namespace ZENRIVAN.NativeServices): analytics accepts and drops; messaging has
// no token and receives no message.
using System;
using System.Collections.Generic;

namespace ZENRIVAN.NativeServices
{
	public static class FirebaseAnalytics
	{
		public static class Event
		{
			public const string LevelUp = "level_up";
			public const string TutorialBegin = "tutorial_begin";
			public const string TutorialComplete = "tutorial_complete";
		}

		public static class Param
		{
			public const string Level = "level";
		}

		public static void Setup()
		{
		}

		public static void LogEvent(string name, Dictionary<string, object> parameters)
		{
		}
	}

	public static class FirebaseMessaging
	{
		public static event Action<string> OnTokenRegistered;

		public static event Action<string> OnMessageReceived;

		/// <summary>The push token; there is no push service here, so there is none.</summary>
		public static string DeviceToken
		{
			get { return null; }
		}

		public static string SenderId
		{
			get { return string.Empty; }
		}
	}
}
