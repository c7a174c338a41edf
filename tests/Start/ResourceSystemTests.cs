using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.DefaultImplementations;
using ZENRIVAN.ResourceSystem.Implementation;
using ZENRIVAN.ResourceSystem.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;
using RS = ZENRIVAN.ResourceSystem.ResourceSystem;

namespace Tests.Start
{
	/// <summary>The resource system reading files of its cache, as the start uses it (RSHelper), through the engine loop.</summary>
	[Collection("Engine")]
	public class ResourceSystemTests : IDisposable
	{
		/// <summary>
		/// One folder per test instance, holding both the cache files and the files that stand for
		/// finished downloads.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "start-rs-" + Guid.NewGuid().ToString("N"));

		public ResourceSystemTests()
		{
			EngineLoop.Reset();
			UnityThreadHelper.EnsureHelper();
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		private class Note
		{
			public string Text;
		}

		/// <summary>
		/// Made is a concurrent queue, so it can be filled from whichever thread a load finishes
		/// on.
		/// </summary>
		private class NoteCreator : IResourceCreator
		{
			/// <summary>The notes in the order they were made, which is the order their requests ran.</summary>
			public readonly System.Collections.Concurrent.ConcurrentQueue<string> Made = new System.Collections.Concurrent.ConcurrentQueue<string>();

			public object Create(byte[] data)
			{
				var note = new Note { Text = Encoding.UTF8.GetString(data) };
				Made.Enqueue(note.Text);
				return note;
			}
		}

		/// <summary>Starts the resource system as the first scene does (once a run) and waits for it.</summary>
		internal static void InitResourceSystem()
		{
			bool done = false;
			// RSHelper keeps a single resource system for the run; the callback sets done, and
			// after 400 frames of 5 ms without it the assert fails.
			RSHelper.InitResourceSystem(() => done = true);
			for (int i = 0; i < 400 && !done; i++)
			{
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
			Assert.True(done, "the resource system did not start");
		}

		internal static void RunUntil(Func<bool> condition)
		{
			// Unlike InitResourceSystem this never asserts: after 400 frames it simply returns,
			// and each test checks its own outcome.
			for (int i = 0; i < 400 && !condition(); i++)
			{
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
		}

		private string Download(string text)
		{
			// A Guid name outside the cache layout; FileCache.Add moves the file into the cache
			// under the content's version.
			string file = Path.Combine(_folder, Guid.NewGuid().ToString("N"));
			File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void ReadsACachedFileThroughTheResourceSystem()
		{
			InitResourceSystem();
			// The shared system's provider for external files; a creator for Note must be set
			// there before a Note can be loaded.
			var provider = RSHelper.GetProvider<ExternalResourceProvider>();
			provider.SetResourceCreator<Note>(new NoteCreator());
			// A fresh key each time, because RSHelper's resource system is shared across tests and
			// a file put by another test must not answer for this one.
			var content = new CustomLoadableContent("note-" + Guid.NewGuid().ToString("N"), string.Empty, "v1");
			// File info taken from the provider so the cache entry carries the path and version
			// the provider looks up.
			RSHelper.FileCache.Add(Download("hello from the cache"), provider.FileCacheFileInfoProvider.GetFileInfo(content));

			ObjectResponse<Note> response = null;
			// LoadMode.Local reads only what the cache holds, and the empty URL leaves nothing to
			// download anyway.
			RSHelper.ResourceSystem.LoadExternal<Note>(content, r => response = r, null, RequestPriority.Normal, LoadMode.Local);
			RunUntil(() => response != null);

			Assert.NotNull(response);
			Assert.True(response.Success, response.Error == null ? null : response.Error.ToString());
			Assert.Equal("hello from the cache", response.Object.Text);
			Assert.True(provider.IsInCache(content));
		}

		// Two parts of the start ask for the resource system at once: the second waits for the
		// first's to be ready and gets the same one.
		[Fact]
		public void AStartAskedForAgainWhileItRunsCompletesWithTheSameResourceSystemOnceReady()
		{
			bool first = false, second = false, firstReadyBeforeSecond = false;
			RSHelper.InitResourceSystem(() => first = true, true);
			RS resourceSystem = RSHelper.ResourceSystem;
			// firstReadyBeforeSecond records whether the first callback had already run when the
			// second one did.
			RSHelper.InitResourceSystem(() => { firstReadyBeforeSecond = first; second = true; });
			RunUntil(() => first && second);

			Assert.True(first && second);
			Assert.True(firstReadyBeforeSecond);
			Assert.Same(resourceSystem, RSHelper.ResourceSystem);
		}

		private ExternalResourceProvider NewProvider(RS resourceSystem)
		{
			// Each provider gets its own FileCache in the test folder, so what the test puts there
			// is all the cache holds.
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);
			var provider = new ExternalResourceProvider(new RemoteFileLoader(), cache, new FileCacheFileInfoProvider());
			provider.SetResourceCreator<Note>(_creator);
			// After Bind, LoadExternal on this system is served by this provider: the cache first,
			// RemoteFileLoader for what must be downloaded.
			resourceSystem.Bind(provider);
			return provider;
		}

		/// <summary>
		/// Field initialisers run before the constructor whatever their place in the class, so
		/// NewProvider always finds it set; a new instance per test keeps Made to one test.
		/// </summary>
		private readonly NoteCreator _creator = new NoteCreator();

		private CustomLoadableContent Put(ExternalResourceProvider provider, string key, string text)
		{
			// Every note is put as v1, so loads that ask for v2 test the version rules.
			var content = new CustomLoadableContent(key, string.Empty, "v1");
			provider.FileCache.Add(Download(text), provider.FileCacheFileInfoProvider.GetFileInfo(content));
			return content;
		}

		[Fact]
		public void AFileNeitherCachedNorDownloadableIsAnError()
		{
			var resourceSystem = new RS(4);
			NewProvider(resourceSystem);

			ObjectResponse<Note> local = null, byDefault = null;
			resourceSystem.LoadExternal<Note>(new CustomLoadableContent("absent", string.Empty, "v1"), r => local = r, null, RequestPriority.Normal, LoadMode.Local);
			resourceSystem.LoadExternal<Note>(new CustomLoadableContent("absent", string.Empty, "v1"), r => byDefault = r);

			// Both answers are in before any frame runs: with nothing cached and an empty URL,
			// LoadExternal reports the failure during the call, in Local mode and in the default
			// one alike.
			Assert.True(local.HasErrors);
			Assert.True(byDefault.HasErrors);
		}

		[Fact]
		public void WaitingRequestsStartHighestPriorityFirst()
		{
			// The argument caps running requests: with 1, the two loads queued behind the first
			// wait, as the counts asserted below show.
			var resourceSystem = new RS(1);
			var provider = NewProvider(resourceSystem);
			foreach (var key in new[] { "low", "high" })
				Put(provider, key, key);
			// The one slot is held by a download from a server that answers nothing until it stops.
			var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			// Port 0 lets the system pick a free port; connections to the listener are accepted
			// but never answered.
			silent.Start();
			string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/first";

			// Never put in the cache, so this load goes to the network and holds the single slot.
			resourceSystem.LoadExternal<Note>(new CustomLoadableContent("first", url, "v1"), r => { });
			resourceSystem.LoadExternal<Note>(new CustomLoadableContent("low", string.Empty, "v1"), r => { }, null, RequestPriority.Low);
			resourceSystem.LoadExternal<Note>(new CustomLoadableContent("high", string.Empty, "v1"), r => { }, null, RequestPriority.High);
			Assert.Equal(1, resourceSystem.ActiveRequestsCount);
			Assert.Equal(2, resourceSystem.WaitingRequestsCount);
			// Stopping the listener ends the first download with an error and frees the slot,
			// after which the waiting pair run one at a time.
			silent.Stop();
			RunUntil(() => _creator.Made.Count == 2);

			// High went first although it was queued after low.
			Assert.Equal(new[] { "high", "low" }, _creator.Made);
		}

		[Fact]
		public void ALoadedObjectIsKeptInMemoryUnlessTheLoadSaysNoCached()
		{
			var resourceSystem = new RS(4);
			var provider = NewProvider(resourceSystem);
			var content = Put(provider, "kept", "kept");

			var loaded = new List<Note>();
			// Default mode: the first load reads the cached file and keeps the Note in memory, and
			// a second default load is handed that same object.
			resourceSystem.LoadExternal<Note>(content, r => loaded.Add(r.Object));
			RunUntil(() => loaded.Count == 1);
			resourceSystem.LoadExternal<Note>(content, r => loaded.Add(r.Object));
			// NoCached builds a new Note from the cached file instead, with the same text.
			resourceSystem.LoadExternal<Note>(content, r => loaded.Add(r.Object), null, RequestPriority.Normal, LoadMode.NoCached);
			RunUntil(() => loaded.Count == 3);

			Assert.Same(loaded[0], loaded[1]);
			Assert.NotSame(loaded[0], loaded[2]);
			Assert.Equal("kept", loaded[2].Text);
		}

		[Fact]
		public void AConcurrentLoadTakesAnyCachedVersion()
		{
			var resourceSystem = new RS(4);
			var provider = NewProvider(resourceSystem);
			Put(provider, "versioned", "old text");

			ObjectResponse<Note> exact = null, any = null;
			var newer = new CustomLoadableContent("versioned", string.Empty, "v2");
			resourceSystem.LoadExternal<Note>(newer, r => exact = r, null, RequestPriority.Normal, LoadMode.Local);
			// Concurrent takes whatever version the cache has for the key, here the v1 text, while
			// the Local load above asked for v2 exactly and failed.
			resourceSystem.LoadExternal<Note>(newer, r => any = r, null, RequestPriority.Normal, LoadMode.Concurrent);
			RunUntil(() => exact != null && any != null);

			Assert.True(exact.HasErrors);
			Assert.Equal("old text", any.Object.Text);
		}

		[Fact]
		public void ADownloadedFileLandsInTheCacheAndIsReadFromItAfterwards()
		{
			string replies = Path.Combine(_folder, "replies");
			Directory.CreateDirectory(Path.Combine(replies, "texts"));
			File.WriteAllText(Path.Combine(replies, "texts", "greeting.xml"), "hello over the wire");
			var resourceSystem = new RS(4);
			var provider = NewProvider(resourceSystem);
			CustomLoadableContent content;
			ObjectResponse<Note> downloaded = null;
			SimpleResponse refused = null;
			using (var server = GameServer.StandInServer.Start(replies, "key"))
			{
				content = new CustomLoadableContent("greeting", server.ApiUrl + "/texts/greeting", "v1");
				Assert.False(provider.IsInCache(content));
				// Default mode with nothing cached: the provider downloads from the URL, stores
				// the file in its cache and builds the Note from it.
				resourceSystem.LoadExternal<Note>(content, r => downloaded = r);
				RunUntil(() => downloaded != null);
				// A download whose place is taken by a folder cannot land: after its attempts it
				// still answers, with the error.
				string taken = Path.Combine(_folder, "taken");
				Directory.CreateDirectory(taken);
				new RemoteFileLoader().LoadFile(server.ApiUrl + "/texts/greeting", taken, progress => { }, r => refused = r);
				RunUntil(() => refused != null);
			}

			// Checked after the server is disposed; both callbacks already came while it ran.
			Assert.NotNull(downloaded);
			Assert.True(downloaded.Success, downloaded.Error == null ? null : downloaded.Error.ToString());
			Assert.Equal("hello over the wire", downloaded.Object.Text);
			Assert.True(provider.IsInCache(content));
			Assert.NotNull(refused);
			Assert.True(refused.HasErrors);
		}

		// Progress events arrive on pool threads in any order: one may come after its download's
		// completion has removed the request, and is skipped.
		[Fact]
		public void AProgressEventAfterItsDownloadEndedIsSkipped()
		{
			// The event arguments have no public constructor, so one is built through the
			// non-public one with reflection.
			var late = (System.Net.DownloadProgressChangedEventArgs)Activator.CreateInstance(typeof(System.Net.DownloadProgressChangedEventArgs),
				BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { 100, null, 1200L, 1200L }, null);
			MethodInfo onProgress = typeof(RemoteFileLoader).GetMethod("OnProgressChanged", BindingFlags.Instance | BindingFlags.NonPublic);

			// A fresh loader and client, so no download is registered for this client, as after a
			// completion; the test passes if the call throws nothing, since reflection would wrap
			// any exception in a TargetInvocationException.
			onProgress.Invoke(new RemoteFileLoader(), new object[] { new ZENRIVAN.Common.Net.ExWebClient(), late });
		}

		[Fact]
		public void AnAssetTheBuildLacksLoadsAsNullAndARegisteredOneStaysInMemory()
		{
			var resourceSystem = new RS(4);
			var assets = new AssetsProviderWithMemoryCache();
			resourceSystem.Bind(assets);
			var text = new TextAsset("registered");
			// Registers the asset under this path so the provider finds it; the absent path has
			// nothing registered.
			Resources.Register("Tests/registered-text", text);

			ObjectResponse<TextAsset> absent = null, present = null;
			assets.LoadAsset<TextAsset>("Tests/absent-text", null, r => absent = r);
			assets.LoadAsset<TextAsset>("Tests/registered-text", null, r => present = r);

			// Both callbacks ran during LoadAsset. A missing asset is a success with a null
			// Object, not an error, and nothing is kept in memory for it.
			Assert.True(absent.Success);
			Assert.Null(absent.Object);
			Assert.False(assets.IsInMemory("Tests/absent-text"));
			Assert.Same(text, present.Object);
			Assert.True(assets.IsInMemory("Tests/registered-text"));
			// UnloadUnused clears the registered asset from the memory cache even though this test
			// still holds a reference to it.
			assets.UnloadUnused();
			Assert.False(assets.IsInMemory("Tests/registered-text"));
		}

		// A retry swaps the request under the handle the caller holds: what the caller subscribed
		// follows the new load.
		[Fact]
		public void ASceneLoadsCompletionReachesTheHandlerSubscribedBeforeItsRequestWasSwapped()
		{
			var assets = new AssetsProviderWithMemoryCache();
			// Registers a builder under this name so the scene can be loaded; the absent scene has
			// none.
			UnityEngine.SceneManagement.SceneManager.RegisterBuilder("Tests/wrapped-scene", () => { });
			// The first load fails at once: the build lacks its scene.
			var wrapper = new LoadSceneRequestWrapper(assets.LoadScene("Tests/absent-scene", null, r => { }, null, UnityEngine.SceneManagement.LoadSceneMode.Additive));
			int completed = 0;
			wrapper.Completed += () => completed++;

			// The swap happens after Completed was subscribed on the wrapper; the handler then
			// fires exactly once, and the wrapper reports the second load's success.
			wrapper.SetInnerRequest(assets.LoadScene("Tests/wrapped-scene", null, r => { }, null, UnityEngine.SceneManagement.LoadSceneMode.Additive));
			RunUntil(() => wrapper.IsFinished);

			Assert.Equal(1, completed);
			Assert.True(wrapper.Success);
		}
	}
}
