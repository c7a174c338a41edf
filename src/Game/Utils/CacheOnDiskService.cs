/*
 * Caches string content on disk, one file per key under Application.persistentDataPath, and keeps
 * an MD5 hash and a version string for each key in PlayerPrefs. Save writes nothing when the given
 * version equals the stored one. Otherwise it writes the file and then records the hash and the
 * version. Load returns the contents only if the file exists, is non-empty and matches the stored
 * hash. In every other case it clears that key and returns null. Exceptions are swallowed.
 */
using System;
using System.IO;
using System.Text;
using Game.Core;
using Game.Utils;
using Packages.Utils.Scripts;
using UnityEngine;
using System.Security.Cryptography;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace Game.Utils
{
	public class CacheOnDiskService : Service
	{
		/// <summary>
		/// {0} is the caller's key, so each key gets two PlayerPrefs entries and one file of its
		/// own.
		/// </summary>
		private const string PrefsKeyForHashMask = "CacheOnDisk_{0}_Hash";
		private const string PrefsKeyForVersionMask = "CacheOnDisk_{0}_Version";
		private const string CacheFilePathMask = "{0}//{1}_cache.xml";
		
		public override void Begin()
		{
		}

		public override void End()
		{
		}

		public string Load(string key)
		{
			string result;
			var cacheFilePath = GetCacheFilePath(key);
			try
			{
				// A missing file also drops stale prefs, so a later Save with the same version is
				// not skipped.
				if (!File.Exists(cacheFilePath))
				{
					Clear(key);
					return null;
				}

				var data = FileUtilities.ReadFromFile(cacheFilePath);
				if (string.IsNullOrEmpty(data))
				{
					Clear(key);
					return null;
				}

				// Check content hash
				var bytes = Encoding.UTF8.GetBytes(data);
				// BitConverter.ToString gives uppercase hex pairs joined by hyphens, the same form
				// that Save and CalculateHash store, so the strings compare directly.
				var computedHash = BitConverter.ToString(MD5.Create().ComputeHash(bytes));
				var storedHash = PlayerPrefs.GetString(GetPrefKeyForHash(key));

				// A missing stored hash comes back from GetString as an empty string and fails
				// this check too; any mismatch is reported to analytics before clearing.
				if (!storedHash.Equals(computedHash))
				{
					AnalyticsUtils.TrackCacheOnDiskMD5CheckFailed(key);
					Clear(key);
					return null;
				}

				result = data;
			}
			catch (Exception)
			{
				// Any exception returns null without clearing the key.
				return null;
			}

			return result;
		}

		public void Save(string key, string version, string content)
		{
			var storedVersion = PlayerPrefs.GetString(GetPrefKeyForVersion(key));
			// version must be non-null, because it is compared before the try block.
			if (version.Equals(storedVersion))
			{
				return;
			}

			try
			{
				var cacheFilePath = GetCacheFilePath(key);
				// The file is written before the prefs. If writing throws, the old hash and
				// version remain, and the next Save does not skip.
				FileUtilities.CreateFile(cacheFilePath, content);

				var bytes = Encoding.UTF8.GetBytes(content);
				var hash = BitConverter.ToString(MD5.Create().ComputeHash(bytes));

				PlayerPrefs.SetString(GetPrefKeyForHash(key), hash);
				PlayerPrefs.SetString(GetPrefKeyForVersion(key), version);
				PlayerPrefs.Save();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The prefs entries are deleted and saved first, then the file is removed. Errors are
		/// ignored.
		/// </summary>
		public void Clear(string key)
		{
			try
			{
				PlayerPrefs.DeleteKey(GetPrefKeyForHash(key));
				PlayerPrefs.DeleteKey(GetPrefKeyForVersion(key));
				PlayerPrefs.Save();

				var cacheFilePath = GetCacheFilePath(key);
				FileUtilities.RemoveFile(cacheFilePath);
			}
			catch (Exception)
			{
			}
		}

		public string GetVersion(string key)
		{
			return PlayerPrefs.GetString(GetPrefKeyForVersion(key));
		}

		public string GetHash(string key)
		{
			return PlayerPrefs.GetString(GetPrefKeyForHash(key));
		}

		/// <summary>
		/// Produces the same hash form as Save and Load, so the result can be compared with
		/// GetHash.
		/// </summary>
		public static string CalculateHash(string message)
		{
			var messageBytes = Encoding.UTF8.GetBytes(message);
			var hash = BitConverter.ToString(MD5.Create().ComputeHash(messageBytes));
			return hash;
		}

		private string GetPrefKeyForHash(string key)
		{
			return string.Format(PrefsKeyForHashMask, key);
		}

		private string GetPrefKeyForVersion(string key)
		{
			return string.Format(PrefsKeyForVersionMask, key);
		}

		private string GetCacheFilePath(string key)
		{
			return string.Format(CacheFilePathMask, Application.persistentDataPath, key);
		}
	}
}
