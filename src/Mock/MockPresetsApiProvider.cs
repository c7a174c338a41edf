/*
 * Fakes buying an extra hangar preset set by raising the stored preset count on the next frame, up
 * to the configured maximum.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Mock;

using Game.Core;

using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

using UnityEngine;

using Zenject;

namespace Mock
{
	public class MockPresetsApiProvider : IPresetsApiProvider
	{
		public void BuySet(System.Action onResult, ErrorCallback onError)
		{
			var presetsData = Player.PresetsServerData;
			// When presets are unavailable or the count already reaches the maximum, it returns
			// without calling either callback.
			if (!presetsData.Available)
				return;

			var currentValue = Player.ServerPlayerData.HangarPresetsCount;
			var maxValue = presetsData.Config.HangarPresetsMaxCount;
			// The limit is checked now but the count rises a frame later; e.g. at 2 of 3, one call
			// schedules the increment to 3.
			if (currentValue < maxValue)
				{
					ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
					{
						Player.ServerPlayerData.HangarPresetsCount++;
						onResult.SafeInvoke();
					});
				}
		}
	}
}
