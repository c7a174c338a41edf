using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Mock;

using Date;
using Game.Core;
using Game.Data.Layers.ApiProviders;
using Game.Data.Layers.ApiProviders.Interfaces;

using MVCS.Services.Chest;
using MVCS.Services.Statistics;
using Solvovel.App.Utils.Extensions;
using PS.Utils;
using Scripts.Utils;

using UIA.Utils;
using UIS.Scripts.Utils;
using UnityEngine;

using Zenject;

namespace Mock
{
	public class MockPresetsApiProvider : IPresetsApiProvider
	{
		public void BuySet(System.Action onResult, ErrorCallback onError)
		{
			var presetsData = Player.PresetsServerData;
			// When presets are unavailable or already at the maximum, neither callback is invoked.
			if (!presetsData.Available)
				return;

			var currentValue = Player.ServerPlayerData.HangarPresetsCount;
			var maxValue = presetsData.Config.HangarPresetsMaxCount;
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
