/*
 * Holds named build configurations and tracks which one is current. The static constructor
 * registers a single entry and selects it straight away. SetupWith switches the selection by name
 * through ChangeConfig. Config holds per-entry string settings plus constants that every entry
 * shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace BuildSettings
{
	public static class BuildInfo
	{
		public static readonly Dictionary<string, Config> Configs = new Dictionary<string, Config>();

		static BuildInfo()
		{
			Configs["android.prod"] = new Config
			{
				ClientNetworkPlatform = "googleplay",
				ClientSupportTag = "gp",
				ClientStoreUrl = "https://play.google.com/store/apps/details?id=com.solvovel.wwr",
				ProfileApiUrl = "https://profile-api.example/api",
				ProfileA = "PROFILE_A_PLACEHOLDER",
				ProfileB = "PROFILE_B_PLACEHOLDER",
				ProfileC = "PROFILE_C_PLACEHOLDER",
				ProfileD = "PROFILE_D_PLACEHOLDER",
				AppMetrDeployToken = "APPMETR_DEPLOY_TOKEN_PLACEHOLDER"
			};
			// Selecting here, at type initialization, means CurrentConfig and CurrentConfigName
			// are set before any caller reads them.
			SetupWith("android.prod");
		}

		public static Config CurrentConfig { get; private set; }
		public static string CurrentConfigName { get; private set; }

		public static void SetupWith(string name)
		{
			ChangeConfig(name);
		}

		private static void ChangeConfig(string name)
		{
			// For an unknown name this throws and leaves both current properties unchanged.
			if (Configs.Keys.Contains(name))
			{
				CurrentConfigName = name;
				CurrentConfig = Configs[CurrentConfigName];
			}
			else
				throw new ArgumentOutOfRangeException("Config with name = '" + name + "' not found");
		}

		public class Config
		{
			public string ClientSupportTag;
			public string ClientNetworkPlatform;
			public string ClientStoreUrl;
			public string ProfileApiUrl;
			public string ProfileA;
			public string ProfileB;
			public string ProfileC;
			public string ProfileD;
			public string AppMetrDeployToken;

			/// <summary>
			/// These constants are the same for every Config and are not set per entry.
			/// </summary>
			public const string AppsFlyerKey = "APPSFLYER_KEY_PLACEHOLDER";
			public const string AppsFlyerAppId = "APPSFLYER_APP_ID_PLACEHOLDER";
			public const string StoreName = "GooglePlay";
		}
	}
}
