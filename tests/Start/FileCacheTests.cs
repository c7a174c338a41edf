/*
 * Checks the resource system's file cache against files laid out in a fresh temporary folder. Each
 * test writes files under the cache's naming, builds a FileCache over the folder, calls Initialize
 * and then queries it through Contains, GetCachedVersion, Add and LoadData. LoadData answers
 * through a callback after an off-thread read, so Load steps the engine loop until that callback
 * fires. Tests passing true to Initialize see a file dropped or kept by its hash; those passing
 * false use hash codes such as "v1" that act only as version labels.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using ZENRIVAN.ResourceSystem.DefaultImplementations;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;

namespace Tests.Start
{
	/// <summary>The resource system's file cache reading a cached file, through the engine loop.</summary>
	[Collection("Engine")]
	public class FileCacheTests : IDisposable
	{
		/// <summary>
		/// A new folder name per test instance (xUnit builds one instance per test), so one test's
		/// files never meet another's; Dispose deletes it with everything under it.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "start-filecache-" + Guid.NewGuid().ToString("N"));

		public FileCacheTests()
		{
			// Clears what the engine loop kept from earlier tests of the "Engine" collection,
			// whose tests xUnit runs one at a time.
			EngineLoop.Reset();
			// As the first scene does before any load.
			UnityThreadHelper.EnsureHelper();
			// Put writes into subfolders named by the first part of the path, and
			// File.WriteAllText needs the folder to exist already.
			Directory.CreateDirectory(Path.Combine(_folder, "texts"));
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		private string Put(string path, string hashCode, string text)
		{
			// The cache finds a file's version by its name alone: "texts/greeting" with "v1"
			// becomes "<folder>/texts/greeting_hashCode=v1", and GetCachedVersion reports the part
			// after "_hashCode=" as HashCode.
			string file = Path.Combine(_folder, path + "_hashCode=" + hashCode);
			File.WriteAllText(file, text);
			return file;
		}

		private static ZENRIVAN.Common.Responses.ObjectResponse<byte[]> Load(FileCache cache, FileInfo info)
		{
			ZENRIVAN.Common.Responses.ObjectResponse<byte[]> result = null;
			// The reply comes only through this callback, so result stays null until it runs; that
			// is what the loop below waits on.
			cache.LoadData(info, progress => { }, response => result = response);
			// The file is read off the main thread: frames run until its reply has come.
			for (int frame = 0; frame < 400 && result == null; frame++)
			{
				// Each step runs what was queued for the main thread, the reply among it; the
				// sleep gives the reading thread time, so about 400 × 5 ms, two seconds plus
				// stepping, pass before null is returned.
				EngineLoop.Step();
				System.Threading.Thread.Sleep(5);
			}
			return result;
		}

		[Fact]
		public void ReadsACachedFile()
		{
			Put("texts/greeting", "v1", "hello");
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);

			var info = new FileInfo("texts/greeting", "v1", string.Empty);
			Assert.True(cache.Contains(info));
			var response = Load(cache, info);

			Assert.NotNull(response);
			Assert.False(response.HasErrors, response.Error == null ? null : response.Error.ToString());
			Assert.Equal("hello", Encoding.UTF8.GetString(response.Object));
		}

		[Fact]
		public void AnotherVersionOfACachedPathIsAnError()
		{
			Put("texts/greeting", "v1", "hello");
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);

			var wanted = new FileInfo("texts/greeting", "v2", string.Empty);
			// Contains matches path and version together, so v2 is absent, while GetCachedVersion
			// finds the v1 entry by path alone.
			Assert.False(cache.Contains(wanted));
			Assert.Equal("v1", cache.GetCachedVersion(wanted).HashCode);
			// The load asks for v2 exactly and gets an error rather than the v1 content the cache
			// holds.
			var response = Load(cache, wanted);

			Assert.True(response.HasErrors);
		}

		[Fact]
		public void AFileWhoseHashIsWrongIsDroppedOnStart()
		{
			// Initialize(true) checks the content against the hash code in the name; this file
			// fails, so it is deleted from disk as well as left out of the index.
			string file = Put("texts/greeting", "0123456789abcdef0123456789abcdef", "hello");
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(true);

			// An empty hash code matches the path in any version (the next test finds its file
			// that way), so false here means no entry at all.
			Assert.False(cache.Contains(new FileInfo("texts/greeting", string.Empty, string.Empty)));
			Assert.False(File.Exists(file));
		}

		[Fact]
		public void AFileWhoseHashIsRightIsKeptOnStart()
		{
			// The MD5 of "hello", kept base64-encoded by the converter bound to its folder (the
			// hash is checked on the restored content).
			Put("texts/greeting", "5d41402abc4b2a76b9719d911017c592", Convert.ToBase64String(Encoding.UTF8.GetBytes("hello")));
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			// Bound before Initialize, since Initialize is where the check runs.
			cache.ConverterController.SetConvertor("texts", new Base64FileConverter());
			cache.Initialize(true);

			Assert.True(cache.Contains(new FileInfo("texts/greeting", string.Empty, string.Empty)));
		}

		[Fact]
		public void AddMovesTheFileInAndReplacesTheOlderVersion()
		{
			string old = Put("texts/greeting", "v1", "hello");
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);
			string download = Path.Combine(Path.GetTempPath(), "start-download-" + Guid.NewGuid().ToString("N"));
			File.WriteAllText(download, "hi again");

			var info = new FileInfo("texts/greeting", "v2", string.Empty);
			// Add moves the downloaded file to its v2 cache path and deletes the v1 file of the
			// same path.
			cache.Add(download, info);

			Assert.False(File.Exists(old));
			Assert.False(File.Exists(download));
			Assert.Equal("hi again", Encoding.UTF8.GetString(Load(cache, info).Object));
		}

		[Fact]
		public void AddOfANewVersionAlreadyAtItsCachePathIndexesItInPlaceOfTheOlder()
		{
			string old = Put("texts/greeting", "v1", "hello");
			var cache = new FileCache(_folder, UnityEngine.ThreadPriority.Normal, FileCache.FileCacheMode.ReadWrite);
			cache.Initialize(false);
			string placed = Put("texts/greeting", "v2", "hi again");

			var info = new FileInfo("texts/greeting", "v2", string.Empty);
			// The source already sits at the v2 cache path, so nothing is moved: the entry is
			// indexed in place of v1 and the v1 file is deleted.
			cache.Add(placed, info);

			Assert.False(File.Exists(old));
			Assert.True(cache.Contains(info));
			var response = Load(cache, info);
			Assert.False(response.HasErrors, response.Error == null ? null : response.Error.ToString());
			Assert.Equal("hi again", Encoding.UTF8.GetString(response.Object));
		}
	}
}
