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
			});
			// The boot starts the engine afresh, so the assets come after it.
			if (_prefabs == null)
			{
				ScratchCardsAssets();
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
			Reply("garagewithtypes2", garage);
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

			MenuContext.QuestsManager.List().Then(x => quests = x);

			Assert.True(RunUntil(() => quests != null), Log);
			Assert.Equal("win3", Assert.Single(quests).id);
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
