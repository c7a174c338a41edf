/*
 * Loads localization the way start-up does and checks the lookup rules at three levels. The first
 * is the game's Localization over the shipped files placed in the resource system's cache. The
 * second is a LocalizationProvider over in-memory language files, with a default-language fallback
 * and language switching. The third is the language providers that read manifests through a
 * resource system, with a fallback from a main manifest to a default one and downloads from a
 * manifest's host. Files enter a cache through Add as downloads do, and asynchronous work is
 * driven by ResourceSystemTests.RunUntil.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZENRIVAN.Common.Localization;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Implementation;
using Localization = Game.Localization.Localization;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;

namespace Tests.Start
{
	/// <summary>Localization loaded as the first scene loads it, and the rules of looking texts up.</summary>
	[Collection("Engine")]
	public class LocalizationTests
	{
		public LocalizationTests()
		{
			EngineLoop.Reset();
			// Every test starts with a reset engine loop and the thread helper in place, before
			// anything is loaded.
			UnityThreadHelper.EnsureHelper();
		}

		/// <summary>The shipped localization files (src/StreamingAssets), found from the test's folder up.</summary>
		private static string ShippedFolder()
		{
			// Walks up from the build output to the first ancestor holding src/StreamingAssets. If
			// none has it, the method throws.
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "StreamingAssets");
				if (Directory.Exists(candidate))
					return candidate;
			}
			throw new DirectoryNotFoundException("src/StreamingAssets");
		}

		/// <summary>Puts a shipped file into the resource system's cache, as a download lands there.</summary>
		private static void Cache(string shippedFile)
		{
			// Separators are turned into slashes, and the name is split at "_hashCode=" into path
			// and version: texts/en_hashCode=abc gives path texts/en and version abc. A file
			// without the delimiter makes IndexOf return -1, and Substring then throws.
			string relative = Path.GetRelativePath(ShippedFolder(), shippedFile).Replace('\\', '/');
			int delimiter = relative.IndexOf("_hashCode=", StringComparison.Ordinal);
			var info = new FileInfo(relative.Substring(0, delimiter), relative.Substring(delimiter + "_hashCode=".Length), string.Empty);
			string download = Path.Combine(Path.GetTempPath(), "start-loc-" + Guid.NewGuid().ToString("N"));
			// A copy is added because Add moves its source away. The delete clears any copy left
			// behind.
			File.Copy(shippedFile, download);
			RSHelper.FileCache.Add(download, info);
			if (File.Exists(download))
				File.Delete(download);
		}

		[Fact]
		public void TheShippedTableLoadsAndAKeyIsLookedUp()
		{
			// Every file under the shipped folder, localization or not, goes into the cache.
			ResourceSystemTests.InitResourceSystem();
			foreach (string file in Directory.GetFiles(ShippedFolder(), "*", SearchOption.AllDirectories))
				Cache(file);

			SimpleResponse response = null;
			// The manifest content is read from the write cache filled above, so Initialize needs
			// no server.
			CustomLoadableContent manifest = Localization.GetCachedLocalizationManifestContent(RSHelper.FileCache.WriteFileCache);
			Localization.Initialize(manifest, LoadMode.Concurrent, r => response = r, "LocalizationConfig", true);
			ResourceSystemTests.RunUntil(() => response != null);

			Assert.NotNull(response);
			Assert.True(response.Success, response.Error == null ? null : response.Error.ToString());
			Assert.True(Localization.IsInitialized);
			Assert.Equal("en", Localization.Language);
			Assert.Contains("en", Localization.GetSupportedLanguages());
			// These texts come from the shipped English table, so editing that table breaks these
			// asserts.
			Assert.Equal("This version of the game is out of date. Please update it.", Localization.GetText("error/invalid_version", false));
			// The key itself holds the {0} slot, which is filled with "5 minutes".
			Assert.Equal("The servers are under maintenance for 5 minutes.", Localization.GetFormattedText("Server maintance during {0}", "5 minutes"));
			// A key the table lacks reads as itself.
			Assert.Equal("no/such/key", Localization.GetText("no/such/key", false));
		}

		private static LocalizationProvider Provider(string language, string defaultLanguage)
		{
			// English has greeting and farewell, while German has only greeting, so farewell can
			// show the fallback to the default language.
			Resources.Register("Tests/Languages/en", new TextAsset("msgid \"greeting\"\nmsgstr \"Hello\"\n\nmsgid \"farewell\"\nmsgstr \"Bye, {0}\"\n"));
			Resources.Register("Tests/Languages/de", new TextAsset("msgid \"greeting\"\nmsgstr \"Hallo\"\n"));
			var provider = new LocalizationProvider(new SyncResourcesLanguageProvider("Tests/Languages"));
			SimpleResponse response = null;
			// The response is checked as soon as Initialize returns, which holds only because
			// these resources answer synchronously.
			provider.Initialize(language, defaultLanguage, r => response = r);
			Assert.True(response.Success, response.Error == null ? null : response.Error.ToString());
			return provider;
		}

		[Fact]
		public void AKeyTheLanguageLacksIsTakenFromTheDefaultLanguage()
		{
			var provider = Provider("de", "en");

			Assert.Equal("de", provider.Language);
			Assert.Equal("Hallo", provider.GetLocalization("greeting", false));
			// Passing true uppercases the result.
			Assert.Equal("HALLO", provider.GetLocalization("greeting", true));
			// farewell is missing from German, so the English "Bye, {0}" is used and filled with
			// Ann. HasLocalization counts default-language keys in the same way.
			Assert.Equal("Bye, Ann", provider.GetFormattedLocalization("farewell", "Ann"));
			Assert.True(provider.HasLocalization("farewell"));
			Assert.False(provider.HasLocalization("missing"));
		}

		[Fact]
		public void AMissingKeyGoesToTheHandler()
		{
			var provider = Provider("en", "en");
			// With no handler set, a missing key reads as empty here, unlike Localization.GetText
			// above, which returns the key.
			Assert.Equal(string.Empty, provider.GetLocalization("missing", false));

			provider.MissedLocalizationKeyHandler = key => "[" + key + "]";
			Assert.Equal("[missing]", provider.GetLocalization("missing", false));
		}

		[Fact]
		public void ALanguageThatCannotLoadIsAnErrorAndTheOldLanguageStays()
		{
			var provider = Provider("de", "en");
			string changedTo = null;
			provider.LanguageChanged += language => changedTo = language;

			SimpleResponse failed = null;
			// fr has no registered file, so the call fails at once, de stays and LanguageChanged
			// is not raised.
			provider.SetLanguage("fr", r => failed = r);
			Assert.True(failed.HasErrors);
			Assert.Equal("de", provider.Language);
			Assert.Null(changedTo);

			// null switches to the default language, en, and this time the event is raised.
			provider.SetLanguage(null, r => { });
			Assert.Equal("en", provider.Language);
			Assert.Equal("en", changedTo);
			Assert.Equal("Hello", provider.GetLocalization("greeting", false));
		}

		private static CustomLoadableContent CacheManifest(ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache cache, string key, string json)
		{
			// The manifest content has an empty URL and a random version. Its JSON is cached under
			// the file info derived from that same content, so a later load finds it in the cache.
			var content = new CustomLoadableContent(key, string.Empty, Guid.NewGuid().ToString("N"));
			string file = Path.Combine(Path.GetTempPath(), "start-loc-" + Guid.NewGuid().ToString("N"));
			File.WriteAllText(file, json);
			cache.Add(file, new ZENRIVAN.ResourceSystem.DefaultImplementations.FileCacheFileInfoProvider().GetFileInfo(content));
			return content;
		}

		// A resource system that downloads into a cache kept in the folder given.
		private static ZENRIVAN.ResourceSystem.ResourceSystem Downloading(string cacheFolder, out ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache cache)
		{
			cache = new ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache(cacheFolder, UnityEngine.ThreadPriority.Normal,
				ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);
			var resourceSystem = new ZENRIVAN.ResourceSystem.ResourceSystem(4);
			// The cache, remote loader and FileCacheFileInfoProvider are bound together. The tests
			// add files using the same info provider, so cached and looked-up entries get matching
			// info.
			resourceSystem.Bind(new ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.ExternalResourceProvider(
				new ZENRIVAN.ResourceSystem.DefaultImplementations.RemoteFileLoader(), cache,
				new ZENRIVAN.ResourceSystem.DefaultImplementations.FileCacheFileInfoProvider()));
			return resourceSystem;
		}

		[Fact]
		public void ALanguageIsFoundWhateverItsCaseAndTheDefaultProviderServesWhatTheMainCannot()
		{
			string folder = Path.Combine(Path.GetTempPath(), "start-loc-" + Guid.NewGuid().ToString("N"));
			try
			{
				ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache cache;
				var resourceSystem = Downloading(folder, out cache);
				var languages = new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.FallbackResourceSystemLanguageProvider(resourceSystem,
					new ZENRIVAN.ResourceSystem.JSONResourceCreator<ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.LocalizationManifest>(new Newtonsoft.Json.JsonSerializerSettings()),
					new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.Implementations.POEditorLocalizationCreator());
				// The default manifest lists English and German, kept in the cache; the main one
				// lists German with no file anywhere.
				var en = new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.LanguageInfo("en", string.Empty, "e1");
				var de = new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.LanguageInfo("de", string.Empty, "d1");
				// Both tables are cached under the default manifest's versions e1 and d1. The main
				// manifest's German version "missing" has no file.
				foreach (var pair in new[] { Tuple.Create(en, "msgid \"greeting\"\nmsgstr \"Hello\"\n"), Tuple.Create(de, "msgid \"greeting\"\nmsgstr \"Hallo\"\n") })
				{
					string file = Path.Combine(folder, Guid.NewGuid().ToString("N"));
					File.WriteAllText(file, pair.Item2);
					cache.Add(file, new ZENRIVAN.ResourceSystem.DefaultImplementations.FileCacheFileInfoProvider().GetFileInfo(pair.Item1));
				}
				var defaultManifest = CacheManifest(cache, "defaultManifest",
					"{\"en\":{\"language\":\"en\",\"downloadUrl\":\"\",\"versionCode\":\"e1\"},\"de\":{\"language\":\"de\",\"downloadUrl\":\"\",\"versionCode\":\"d1\"}}");
				// The main manifest keys German in upper case, as DE.
				var mainManifest = CacheManifest(cache, "mainManifest",
					"{\"DE\":{\"language\":\"DE\",\"downloadUrl\":\"\",\"versionCode\":\"missing\"}}");
				string failedLanguage = null;
				// Records the language, as asked, for which the main provider reported an error.
				languages.MainProviderErrorOccured += (language, error) => failedLanguage = language;

				SimpleResponse initialized = null;
				languages.Initialize(defaultManifest, mainManifest, LoadMode.Local, r => initialized = r);
				ResourceSystemTests.RunUntil(() => initialized != null);
				Assert.True(initialized.Success, initialized.Error == null ? null : initialized.Error.ToString());
				// Language queries follow the main manifest once it is up, whatever the case.
				Assert.True(languages.IsSupportedLanguage(" de "));
				Assert.False(languages.IsSupportedLanguage("en"));

				ObjectResponse<LocalizationTable> table = null;
				// "De" fails in the main provider, which has no table for its version, and that
				// raises the error with "De". The default provider then serves its cached d1
				// table.
				languages.LoadLocalization("De", r => table = r);
				ResourceSystemTests.RunUntil(() => table != null);

				Assert.True(table.Success, table.Error == null ? null : table.Error.ToString());
				Assert.Equal("Hallo", table.Object["greeting"]);
				Assert.Equal("De", failedLanguage);
			}
			finally
			{
				// The cache folder holds the tables, the manifests and the files added through it,
				// so deleting it clears them all.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ALanguagesTableIsDownloadedFromTheManifestsHostKeepingItsPortAndItsOwnQuery()
		{
			string folder = Path.Combine(Path.GetTempPath(), "start-loc-" + Guid.NewGuid().ToString("N"));
			try
			{
				ZENRIVAN.ResourceSystem.DefaultImplementations.FileCache cache;
				// The cache and the replies sit side by side under one folder, so one delete
				// clears both.
				var resourceSystem = Downloading(Path.Combine(folder, "cache"), out cache);
				var languages = new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.ResourceSystemLanguageProvider(resourceSystem,
					new ZENRIVAN.ResourceSystem.JSONResourceCreator<ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.LocalizationManifest>(new Newtonsoft.Json.JsonSerializerSettings()),
					new ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.Implementations.POEditorLocalizationCreator());
				// The manifest's own host serves the tables it lists (on the server's port); German's
				// path carries its version as a query.
				string replies = Path.Combine(folder, "replies");
				Directory.CreateDirectory(Path.Combine(replies, "texts"));
				// Only the German table is written, as texts/de.xml in the folder the server is
				// started over.
				File.WriteAllText(Path.Combine(replies, "texts", "de.xml"), "msgid \"greeting\"\nmsgstr \"Hallo\"\n");
				ObjectResponse<LocalizationTable> table = null;
				// The table is loaded inside the using block, while the server still answers; the
				// asserts on it follow after disposal.
				using (var server = GameServer.StandInServer.Start(replies, "key"))
				{
					// The manifest's URL carries the server's ApiUrl and a hashCode query. Its
					// JSON is cached under the same content info, so Initialize reads it without a
					// request.
					var manifest = new CustomLoadableContent("serverManifest", server.ApiUrl + "/loc/manifest?hashCode=m1", "m1");
					string file = Path.Combine(folder, Guid.NewGuid().ToString("N"));
					// German's version d2 is not in the cache, so LoadLocalization has to fetch
					// the table from the server.
					File.WriteAllText(file, "{\"de\":{\"language\":\"de\",\"downloadUrl\":\"/texts/de?v=2\",\"versionCode\":\"d2\"}}");
					cache.Add(file, new ZENRIVAN.ResourceSystem.DefaultImplementations.FileCacheFileInfoProvider().GetFileInfo(manifest));
					SimpleResponse initialized = null;
					languages.Initialize(manifest, r => initialized = r);
					ResourceSystemTests.RunUntil(() => initialized != null);
					Assert.True(initialized.Success, initialized.Error == null ? null : initialized.Error.ToString());

					languages.LoadLocalization("de", r => table = r);
					ResourceSystemTests.RunUntil(() => table != null);
				}

				Assert.True(table.Success, table.Error == null ? null : table.Error.ToString());
				Assert.Equal("Hallo", table.Object["greeting"]);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
