// The quality presets and the ad placements as the build packs them: .bytes assets under
// Resources, the binary ones written by the game's own SerializationUtils.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game;
using Game.LOD;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		// "Quality/qm_types", the list of the quality classes the code has and of their settings'
		// classes, and "Quality/qm", the presets as XML read with those types: one preset,
		// "Default", setting each quality to its one level, the quality's own default settings,
		// with ads on.
		private static void RegisterQualityAssets()
		{
			var presets = new QualitiesData();
			var preset = new MasterQuality();
			var types = new List<Type>();
			foreach (Type type in typeof(SerializableQuality).Assembly.GetTypes())
			{
				if (!type.IsSubclassOf(typeof(SerializableQuality)) || type.IsAbstract)
					continue;
				var quality = (SerializableQuality)Activator.CreateInstance(type);
				var level = (QualityProperties)type.GetMethod("CreateDefault", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(quality, null);
				quality.settings.Add(level);
				presets.Settings.Add(quality);
				preset.Settings.Add(new SettingValuePair { EffectQualityTypeName = type.ToString(), EffectQualityLevel = level.Level });
				types.Add(type);
				types.Add(level.GetType());
			}
			((CommonQualityProperties)presets.Settings.Find(quality => quality is CommonQuality).settings[0]).AdsEnabled = true;
			presets.Qualities.Add(preset);
			Resources.Register("Quality/qm_types", BinaryAsset(types));
			Resources.Register(EmbeddedQualityDataSource.ResourcesPath, new TextAsset(SerializationUtils<QualitiesData>.SerializeXml(presets, types.ToArray())));
		}

		// "Ads/AdsPlacements": each video ad place the code names, shown in the ads placement of
		// its own name.
		private static void RegisterAdsPlacements()
		{
			var placements = new Dictionary<VideoAdInGame, string>();
			foreach (VideoAdInGame place in Enum.GetValues(typeof(VideoAdInGame)))
				if (place != VideoAdInGame.None)
					placements.Add(place, place.ToString());
			Resources.Register(AdsService.AdsPlacementsFilePath, BinaryAsset(placements));
		}

		private static TextAsset BinaryAsset<T>(T value) where T : class
		{
			string file = Path.GetTempFileName();
			SerializationUtils<T>.Serialize(value, file);
			var asset = new TextAsset(File.ReadAllBytes(file));
			File.Delete(file);
			return asset;
		}
	}
}
