using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BattleMechs.Client.Message;
using Game.Core;
using UnityEngine;
using Xunit;
using Zenject;
using static Tests.AppJobs;

namespace Tests.Menu
{
	// The shop-side menu jobs, run as the program joins them (see MenuJobTests): the booted app's
	// Menu scene container, the stand-in server answering with the replies written here, and the
	// popups the jobs open given to Resources as the build packs them.
	[Collection("Engine")]
	public class ShopJobTests
	{
		private static GameObject _prefabs;

		private static DiContainer BootMenu()
		{
			DiContainer container = AppJobs.BootMenu(() =>
			{
				GarageReply();
				QuestReplies();
				UpgradeReplies();
			});
			// The boot starts the engine afresh, so the assets come after it.
			if (_prefabs == null)
			{
				ScratchCardsAssets();
				// The mech configurators the Menu scene's ResourcesInit holds (none of this mech's type).
				ScriptableObject.CreateInstance<MechConfigProviderAsset>();
			}
			return container;
		}

		// The player's garage as shipped, with what the shop jobs read.
		private static void GarageReply()
		{
			var serializer = new XmlSerializer(typeof(GarageMessage));
			GarageMessage garage;
			using (var stream = File.OpenRead(Path.Combine(GameServer.StandInServer.ShippedReplies, "garagewithtypes2.xml")))
				garage = (GarageMessage)serializer.Deserialize(stream);
			garage.customParamsMessage.ScratchCardsConfigMessage = new ScratchCardsConfigMessage
			{
				ScratchCardsBannerEnabled = true,
				ScratchCardsLink = "https://cards.example/stores",
				ScratchCardsLinkDescription = "https://cards.example/about",
			};
			garage.fullPlayer.softMoney = 5000;
			garage.fullPlayer.hardMoney = 300;
			garage.fullPlayer.mechs = new Collection<MechMessage> { Mech("m1", 1), Mech("m2", 1) };
			Reply("garagewithtypes2", garage);
		}

		private static MechMessage Mech(string id, int level)
		{
			return new MechMessage { id = id, itemId = "walker", level = level, rank = 1, softUpgradeCost = 400, hardFastUpgradeCost = 20, slots = new Collection<SlotsKeyValuePair>() };
		}

		private static void UpgradeReplies()
		{
			Reply("mech/upgrade2", new UpgradeResponse { itemId = "m1", type = UpgradeType.mech, startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), upgradeTime = 3600, skipHardCost = 30 });
			Reply("mech/info/m1", Mech("m1", 1));
			Reply("mech/skipupgrade2", new UpgradeEndResponse { id = "m1" });
		}

		private static void QuestReplies()
		{
			Reply("quest/list", new QuestList
			{
				skipPrice = 7,
				quests = new Collection<QuestInfo> { new QuestInfo { id = "win3", name = "Win three", description = "Win three battles" } },
			});
		}

		private static void ScratchCardsAssets()
		{
			GameObject popup = Prefab("UI/Popups/ScratchCards/ScratchCardsPopup");
			popup.AddComponent<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup>();
			var selector = ScriptableObject.CreateInstance<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPathSelector>();
			Type pairType = selector.GetType().GetNestedType("StorePopupPathPair", BindingFlags.NonPublic);
			Array pairs = Array.CreateInstance(pairType, 1);
			object pair = Activator.CreateInstance(pairType);
			Set(pair, "Store", BattleMechs.Client.AbstractResource.Store);
			Set(pair, "PopupPath", "UI/Popups/ScratchCards/ScratchCardsPopup");
			pairs.SetValue(pair, 0);
			Set(selector, "_storePopupPathPairs", pairs);
			Resources.Register("UI/Popups/ScratchCards/ScratchCardsPathSelector", selector);
		}

		// A prefab: an object kept under an inactive holder (it never wakes), copied out by Instantiate.
		private static GameObject Prefab(string path)
		{
			if (_prefabs == null)
			{
				_prefabs = new GameObject("ShopPrefabs");
				_prefabs.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(_prefabs);
			}
			var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.SetParent(_prefabs.transform, false);
			Resources.Register(path, go);
			return go;
		}

		// Sets a serialized field, as the asset holds it.
		private static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().FullName, field);
		}

		[AppJob]
		public void TheQuestListComesFromTheServer()
		{
			BootMenu();
			List<QuestInfo> quests = null;

			// A refetch is already on its way (as after an item update): the list still comes to the caller.
			MenuContext.QuestsManager.immediatelyFetch();
			MenuContext.QuestsManager.List().Then(x => quests = x);

			Assert.True(RunUntil(() => quests != null), Log);
			Assert.Equal("win3", Assert.Single(quests).id);
		}

		[AppJob]
		public void AMechIsUpgradedThenItsUpgradeSkipped()
		{
			DiContainer container = BootMenu();
			var upgrades = container.Resolve<MVCS.Services.Player.IUpgradeService>();
			IUpgradableItem mech = Player.garage.GetMechInfoById("m1");
			IUpgradableItem started = null, skipped = null;

			upgrades.StartUpgrade(mech, "garage", x => started = x);
			Assert.True(RunUntil(() => started != null), Log);
			Assert.True(upgrades.IsUpgrading(started));
			Assert.False(upgrades.TryToUpgradeFast(started));

			Reply("mech/info/m1", Mech("m1", 2));
			upgrades.SkipUpgrade(started, "garage", x => skipped = x);
			Assert.True(RunUntil(() => skipped != null), Log);
			Assert.Equal(2, skipped.Level);
			Assert.False(upgrades.IsUpgrading(skipped));
		}

		[AppJob]
		public void TheScratchCardsPopupOpensTheStoresLink()
		{
			DiContainer container = BootMenu();
			Assert.True(container.Resolve<MVCS.Services.ScratchCards.IScratchCardsService>().ShowScratchCardsInfo);

			container.Resolve<MVCS.Services.ScratchCards.ShowScratchCardsPopupSignal>().Dispatch();

			var popup = UnityEngine.Object.FindObjectOfType<MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup>();
			Assert.NotNull(popup);
			popup.ShowStores();
			Assert.Contains("https://cards.example/stores", Application.OpenedUrls);
		}
	}

	[Collection("Engine")]
	public class ShopJobProcessTests
	{
		[Fact]
		public void TheShopJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(ShopJobTests));
		}
	}
}
