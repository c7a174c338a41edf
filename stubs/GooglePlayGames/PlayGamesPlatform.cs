// Stand-in for Google Play Games for Unity (namespaces GooglePlayGames, GooglePlayGames.BasicApi,
// GooglePlayGames.Native.PInvoke): the platform activates, but nobody is ever signed in.
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	using System;
	using GooglePlayGames.BasicApi;
	using UnityEngine.SocialPlatforms;

	public class PlayGamesPlatform : ISocialPlatform
	{
		private readonly ILocalUser _localUser = new UnityEngine.SocialPlatforms.Impl.LocalUser();

		private static PlayGamesPlatform _instance;

		public static PlayGamesPlatform Instance
		{
			get { return _instance ?? (_instance = new PlayGamesPlatform()); }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			_instance = new PlayGamesPlatform();
		}

		/// <summary>Makes Play Games the social platform; it never signs anybody in.</summary>
		public static PlayGamesPlatform Activate()
		{
			UnityEngine.Social.Active = Instance;
			return Instance;
		}

		/// <summary>The signed-in player: never authenticated, Authenticate reports failure.</summary>
		public ILocalUser localUser
		{
			get { return _localUser; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public void ShowAchievementsUI()
		{
		}

		public void SignOut()
		{
		}
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	/// <summary>The plugin's native part: src/ imports the namespace and calls nothing in it.</summary>
	public static class NativePlayGames
	{
	}
}
