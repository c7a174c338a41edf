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
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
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
			return Instance;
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
