using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.balance;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using GameUI;
using UnityEngine;
using Xunit;
using static Tests.AppJobs;
using Screen = GameUI.ScreensManager.Screens;

namespace Tests.Screens
{
	// The menu's parts, run as the program joins them: the host boots the app with the replies
	// written here (three mechs in the hangar's slots and a fourth outside every preset, their
	// weapons, mechs on sale, a festival, skins, a new game mode, an offer and a done quest), and
	// each part is reached from its button in the booted menu.
	[Collection("Engine")]
	public class MenuPartJobTests
	{
		// The flags of a weapon and of a slot taking it: its place, kind and group.
		private const int Weapon = 1 | 128 | 2048;

		private static bool _booted;
		private static bool _loadingShown;

		private static MechMessage Mech(string id, int slot)
		{
			return new MechMessage { hangarSlot = slot, presetIndex = slot < 0 ? -1 : 0, id = id, itemId = global::Host.GameHost.MechType, level = 1, rank = 1, skin = "default" };
		}

		private static void Replies()
		{
			GarageMessage garage = Tests.Menu.ShopJobTests.ShippedGarage();
			garage.fullPlayer.mechs = new Collection<MechMessage> { Mech("m1", 0), Mech("m2", 1), Mech("m3", 2), Mech("m4", -1) };
			garage.fullPlayer.hangarSlotsCount = 3;
			// On sale: a jumper (a mech whose ability names itself), then the walker.
			garage.types.mechTypes.Add(new MechFullTypeMessage { id = "jumper", level = 1, rank = 1, fmPrice = new Collection<IdWithLong>(), inShop = true });
			garage.types.mechTypes.Add(new MechFullTypeMessage { id = global::Host.GameHost.MechType, level = 1, rank = 1, fmPrice = new Collection<IdWithLong>(), inShop = true });
			// The walker's second level, an hour's upgrade away.
			garage.types.mechTypes.Add(new MechFullTypeMessage { id = global::Host.GameHost.MechType, level = 2, rank = 1, displayLevel = 2, fmPrice = new Collection<IdWithLong>() });
			garage.fullPlayer.mechs[3].upgradeTime = 3600;
			// The first mech carries a gun in the first of its two slots; a rocket launcher is free.
			garage.fullPlayer.mechs[0].slots = new Collection<SlotsKeyValuePair> { new SlotsKeyValuePair { key = 0, value = new IdWithType { id = "gun-1", typeId = "gun", level = 1, rank = 1 } } };
			garage.fullPlayer.equipment = new Collection<Equipment>
			{
				new Equipment { id = "gun-1", itemId = "gun", level = 1, rank = 1, mechId = "m1", slotNumber = 0 },
				new Equipment { id = "rocket-1", itemId = "rocket", level = 1, rank = 1, slotNumber = -1 },
			};
			// Both on sale, the gun for more silver than the player has; twelve damage a particle, five a shot.
			garage.fullPlayer.softMoney = 300;
			foreach (string weapon in new[] { "gun", "rocket" })
				garage.types.equipmentTypes.Add(new EquipmentFullTypeMessage { id = weapon, level = 1, rank = 1, inShop = true, softPrice = weapon == "gun" ? 500 : 100 });
			garage.customParamsMessage.ServerBalanceDataEnabled = true;
			Reply("balance/actual/null", new BalanceMessage { Signature = "parts", Data = new BalanceDataMessage
			{
				Mechs = new Collection<MechBalance>(new[] { 900, 1000 }.Select((health, level) => new MechBalance { TypeId = global::Host.GameHost.MechType, Level = level + 1, Rank = 1, HealthPoints = health, EquipSlotFlags = new Collection<int> { Weapon, Weapon } })),
				Equips = new Collection<EquipBalance>(new[] { "gun", "rocket" }.Select(id => new EquipBalance { TypeId = id, Level = 1, Rank = 1, FlagBitmask = Weapon, DamagePerParticle = 12, ParticlesPerShot = 5 })),
			} });
			// The equip request's reply holds no data (an empty file).
			Directory.CreateDirectory(Path.Combine(AppJobs.Replies, "equipment"));
			File.WriteAllText(Path.Combine(AppJobs.Replies, "equipment", "equip.xml"), "");
			// The 200 silver the gun lacks for 20 gold, and the gun bought.
			Reply("player/price/200", new IntBean { value = 20 });
			Reply("player/convert/200", new VerifyPurchaseResponse { softCount = 500 });
			Reply("equipment/add", new BeanWithId { id = "gun-2" });
			Reply("equipment/get/gun-2", new Equipment { id = "gun-2", itemId = "gun", level = 1, rank = 1, slotNumber = -1 });
			Reply("equipment/all", garage.fullPlayer.equipment);

			// The permanent festival, its entry point the hangar's, with its link; each chest's roll of
			// two rewards.
			garage.customParamsMessage.GarageBadgesSettings.GarageBadgeMessages.Add(new GarageBadgeMessage
			{
				Id = "permanent", GachaPresetType = "PERMANENT_GACHA", EntryPoint = global::Host.GameHost.FestivalEntryPoint,
				ExternalLinks = new ExternalLinks { link = "https://festival.example/", styleKey = global::Host.GameHost.LinkStyle },
				DateRangeWithId = new DateRangeWithId { id = "permanent", fromTime = 0, toTime = long.MaxValue / 2 },
			});
			Reply("gacha/container/list/PERMANENT_GACHA", new GachaClientSettings
			{
				Gachas = new Collection<GachaContainerSettings>(new[] { "BRONZE", "SILVER", "GOLDEN" }.Select(chest => new GachaContainerSettings
				{
					Id = chest, ChestType = chest, OpenPrice = new IdWithLong { id = global::Host.GameHost.FestivalCurrency, value = 10 },
					Items = new List<RewardItemMessage> { new RewardItemMessage { chestId = "soft", deltaSoft = 100, rarity = Rarity.Rare }, new RewardItemMessage { chestId = "hard", deltaHard = 5 } },
				})),
				PermaGachaBonusSettings = new PermaGachaBonusSettings(),
			});

			// Skins on, the walker's red one on sale; a new game mode; the birthday offer for a day.
			garage.customParamsMessage.skinsEnabled = true;
			garage.types.skinTypes = new List<SkinTypeMessage> { new SkinTypeMessage { id = "red", itemId = global::Host.GameHost.MechType, inShop = true, softPrice = 700 } };
			garage.customParamsMessage.modes = new ModesMessage
			{
				modeParamsList = new Collection<ModeParams> { new ModeParams { modeName = "KingOfHill", modeType = "Default", modeEnabled = true, NewMode = true, modeFinish = long.MaxValue / 2 } },
			};
			var offer = new ProposalMessage { id = "birthday", ppId = "birthday", type = "WR_BIRTHDAY_OFFER", isPromo = true, playerEndShow = 86400000, showFirstPromo = true, showSecondPromo = true };
			garage.proposals = new Collection<ProposalMessage> { offer };
			Reply("proposal/active", new AllProposalsMessage { proposals = new Collection<ProposalMessage> { offer } });
			Reply("garagewithtypes2", garage);

			// A quest done, its reward soft currency.
			var done = new QuestInfo { id = "done", name = "Done", description = "", tab = "BONUS", target = 1, current = 1, labels = new Collection<string>(), highlights = new Collection<TutorialHighlights>(),
				reward = new QuestRewardMessage { Rewards = new Collection<ContentItemInfo> { new ContentItemInfo { Type = "CURRENCY", Id = "SOFT", Value = 250 } } } };
			Reply("quest/list", new QuestList { quests = new Collection<QuestInfo> { done } });
			Reply("quest/finish", new QuestEndResult { quests = new Collection<QuestInfo>() });
		}

		private static ScreensManager Manager
		{
			get { return MenuContext.CoreGameUI.UIRoot.ScreensManager; }
		}

		// The booted menu (once a process) showing the garage; the start notes whether its loading
		// background showed.
		private static void Garage()
		{
			if (!_booted)
			{
				_booted = true;
				Boot(Replies);
				Assert.True(AppJobs.Host.RunUntil(() => (_loadingShown |= Object.FindObjectOfType<LogoShower>() != null) && AppJobs.Host.PlayerLoaded, 600), Log);
			}
			if (!ScreenJobTests.Showing(Screen.Garage))
				UIScreen.Show(Screen.Garage);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Garage)), Log);
		}

		private static T Part<T>() where T : Component
		{
			return Manager.currentScreen.GetComponentInChildren<T>();
		}

		// The loading background shows while the app starts, and goes once the menu's garage is up.
		[AppJob]
		public void TheLoadingBackgroundShowsWhileTheAppStarts()
		{
			Garage();

			Assert.True(_loadingShown);
			Assert.Null(Object.FindObjectOfType<LogoShower>());
		}

		// The garage's mech switch, with a mech outside every preset, opens the depot showing that
		// mech and its robot info; its shop tab switches to the mechs on sale, the first, the jumper,
		// showing its ability, and its depot tab back (each once its fade ends).
		[AppJob]
		public void TheMechSwitchShowsTheRobotInfoOfTheMechOutsideTheHangar()
		{
			Garage();

			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_changeMechButton");

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.ChangeMech)), Log);
			var part = Part<MechsSwitchUIScreenPart>();
			var info = part.robotInfoPanel;
			Assert.True(RunUntil(() => info.GetComponentsInChildren<BaseInfoPanelElement>().Length >= 2), Log);
			Assert.Equal("m4", MenuContext.CoreGameUI.MechListSelectedMech.Id);
			Assert.Contains(info.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == UIUtils.GetStringForBigValues(MenuContext.CoreGameUI.MechListSelectedMech.HealthPoints, UIUtils.RoundRule.Ceiling));

			Tests.Menu.PopupJobTests.Click(part.shopDepotTab.tabButtons[1], "");

			Assert.Equal(1, part.shopDepotTab.CurrentTabIndex);
			Assert.True(RunUntil(() => MenuContext.CoreGameUI.MechListSelectedMech.Id != "m4" && part.touchInput.gameObject.activeSelf), Log);
			Assert.Equal("jumper", MenuContext.CoreGameUI.MechListSelectedMech.TypeId);
			Assert.True(RunUntil(() => info.GetComponentsInChildren<UnityEngine.UI.Text>().Any(text => text.text == Game.Localization.Localization.GetText("JumpingRobot"))), Log);
			Tests.Menu.PopupJobTests.Click(part.shopDepotTab.tabButtons[0], "");
			Assert.True(RunUntil(() => MenuContext.CoreGameUI.MechListSelectedMech.Id == "m4" && part.touchInput.gameObject.activeSelf), Log);
		}

		// The view of a mech from the mech switch, with skins on, lists the skins on sale for it.
		[AppJob]
		public void TheMechViewListsTheMechsSkins()
		{
			Garage();
			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_changeMechButton");
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.ChangeMech)), Log);

			// The view button, or the skins' button in its place (an owned mech with skins on sale).
			var mechSwitch = Part<MechsSwitchUIScreenPart>();
			Tests.Menu.PopupJobTests.Click(mechSwitch, mechSwitch.skinButton.gameObject.activeSelf ? "skinButton" : "viewButton");

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.MechView)), Log);
			var skin = Part<SkinListElement>();
			Assert.Equal(SkinListElement.SkinState.SALE, skin.State);
			var texts = skin.GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text).ToArray();
			Assert.Contains("700", texts);
			Assert.Contains(Game.Localization.Localization.GetText("skins/red", true), texts);
		}

		// A skin's tile for a mech with no origin mech (neither in the garage nor on sale) shows the
		// skin on sale.
		[AppJob]
		public void ASkinOfAMechWithNoOriginMechShowsOnSale()
		{
			Garage();
			var red = new SkinTypeMessage { id = "red", itemId = global::Host.GameHost.MechType, inShop = true, softPrice = 700 };

			var skin = SkinListElement.Create(Player.garage.GetMechInfoById("m4"), null, red, (RectTransform)Manager.currentScreen.transform);
			try
			{
				Assert.Equal(SkinListElement.SkinState.SALE, skin.State);
				Assert.Contains("700", skin.GetComponentsInChildren<UnityEngine.UI.Text>().Select(text => text.text));
			}
			finally
			{
				Object.Destroy(skin.gameObject);
			}
		}

		// The mech switch's upgrade opens the upgrade popup of the mech outside the hangar, showing the
		// upgrade's time and the traits' values with their gains; its buy starts the upgrade, whose
		// end shows the new level.
		[AppJob]
		public void TheMechSwitchsUpgradeShowsTheUpgradesTimeTraitsAndNewLevel()
		{
			Garage();
			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_changeMechButton");
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.ChangeMech)), Log);
			var mechSwitch = Part<MechsSwitchUIScreenPart>();
			Assert.True(RunUntil(() => MenuContext.CoreGameUI.MechListSelectedMech.Id == "m4" && mechSwitch.upgradeButton.gameObject.activeInHierarchy), Log);

			var popup = (MVCS.View.Upgrade.UpgradePopup)Tests.Menu.PopupJobTests.Opened("upgrade", () => { Tests.Menu.PopupJobTests.Click(mechSwitch, "upgradeButton._baseButton"); return null; });

			System.Func<string, string> label = name => popup.transform.Find(name).GetComponent<UnityEngine.UI.Text>().text;
			Assert.Equal(Game.Localization.Localization.GetText("hangar/upgrade_time", false) + " " + UIUtils.GetStringForSeconds(3600), label("_upgradeTimeLabel"));
			System.Func<string[]> traits = () => popup.GetComponentsInChildren<MVCS.View.Upgrade.TraitItemWidget>().SelectMany(trait => trait.GetComponentsInChildren<UnityEngine.UI.Text>()).Select(text => text.text.Trim()).ToArray();
			Assert.True(RunUntil(() => traits().Contains("900") && traits().Contains("+100")), string.Join(", ", traits()) + "\n" + Log);
			long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Reply("mech/upgrade2", new UpgradeResponse { itemId = "m4", type = UpgradeType.mech, startTime = now, upgradeTime = 1, skipHardCost = 5 });
			Reply("mech/info/m4", Mech("m4", -1));
			Tests.Menu.PopupJobTests.Click(popup, "_buyButton._baseButton");
			Assert.True(RunUntil(() => popup.State == MVCS.View.Upgrade.UpgradePopupState.InProgress), Log);
			// The server's mech once the upgrade has ended.
			MechMessage upgraded = Mech("m4", -1);
			upgraded.level = 2;
			Reply("mech/info/m4", upgraded);

			Assert.True(RunUntil(() => label("_levelUpText") == "2" && Player.garage.GetMechInfoById("m4").Level == 2, 1500), Log);
			Assert.True(RunUntil(() => popup.State == MVCS.View.Upgrade.UpgradePopupState.MaxedOut), Log);
			Tests.Menu.PopupJobTests.Click(popup, "OnHideButtonClick");
			Assert.True(RunUntil(() => popup == null), Log);

			// Asked for with the level before, as the quick panel does once it skipped an upgrade: the
			// popup plays the level up to the new level.
			popup = (MVCS.View.Upgrade.UpgradePopup)Tests.Menu.PopupJobTests.Opened("upgrade", () => { MenuContext.UpgradeController.Upgrade(Player.garage.GetMechInfoById("m4").ClonePrevLevel(), "Hangar/quick_panel", true); return null; });
			Assert.Equal(MVCS.View.Upgrade.UpgradePopupState.LevelUp, popup.State);
			Assert.True(RunUntil(() => popup.State == MVCS.View.Upgrade.UpgradePopupState.MaxedOut && popup.Item.Level == 2 && label("_levelUpText") == "2", 1500), Log);
			Tests.Menu.PopupJobTests.Click(popup, "OnHideButtonClick");
			Assert.True(RunUntil(() => popup == null), Log);
		}

		// The garage's promo button, with the birthday offer on, opens the bank of its promo rows.
		[AppJob]
		public void ThePromoButtonOpensTheBanksPromoRows()
		{
			Garage();

			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_promoPanel._promoMech");

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.BankPromo) && Part<BankPromoPart>().GetComponentsInChildren<BankPromoListElement>().Length == 2), Log);
			var rows = Part<BankPromoPart>().GetComponentsInChildren<BankPromoListElement>();
			Assert.Contains(rows[1].GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == "30%");
		}

		// The promo screen, kept when left as the screens manager keeps a cached screen, lists its
		// promo rows once when shown again: the new sync's rows in place of the last show's.
		[AppJob]
		public void ThePromoScreenShownAgainListsItsRowsOnce()
		{
			Garage();
			var cached = (List<Screen>)typeof(ScreensManager).GetField("_alwaysCached", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Manager);
			cached.Add(Screen.BankPromo);
			try
			{
				BankPromoListElement[] first = new BankPromoListElement[0];
				for (int show = 0; show < 2; show++)
				{
					Garage();
					Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_promoPanel._promoMech");
					Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.BankPromo) && Part<BankPromoPart>().GetComponentsInChildren<BankPromoListElement>().Except(first).Count() == 2), Log);
					if (show == 0)
						first = Part<BankPromoPart>().GetComponentsInChildren<BankPromoListElement>();
				}
				Assert.Equal(2, Part<BankPromoPart>().GetComponentsInChildren<BankPromoListElement>().Length);
			}
			finally
			{
				cached.Remove(Screen.BankPromo);
			}
		}

		// A done quest's reward button, on the quests screen, finishes it and shows its reward.
		[AppJob]
		public void ADoneQuestsRewardButtonShowsItsReward()
		{
			Garage();
			UIScreen.Show(Screen.QuestsScreen);
			BaseQuestListElement row = null;
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.QuestsScreen) && (row = Part<BaseQuestListElement>()) != null), Log);

			Tests.Menu.PopupJobTests.Click(row, "_completedMark");

			GenericRewardPopup reward = null;
			Assert.True(RunUntil(() => (reward = Object.FindObjectOfType<GenericRewardPopup>()) != null), Log);
			Assert.Contains(reward.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text.Contains("250"));
		}

		// The garage's equip button shows the mech's weapons in its slots; the empty slot's button
		// lists the free rocket launcher, and equipping it is sent.
		[AppJob]
		public void TheEquipSlotsShowTheWeaponsAndEquipOne()
		{
			Garage();
			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_equipMechButton");
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.MechEquip)), Log);
			var slots = Part<EquipSlotsUIScreenPart>().GetComponentsInChildren<UIWeaponEquipSlotController>();
			Assert.Equal(2, slots.Length);
			Assert.Equal("gun-1", slots[0].equipment.Id);
			Assert.True(slots[0].weaponIconImage.gameObject.activeSelf);
			Assert.Null(slots[1].equipment);

			Tests.Menu.PopupJobTests.Click(slots[1], "");

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.ChangeEquipment)), Log);
			var part = Part<WeaponEquipUIScreenPart>();
			Assert.Equal("rocket-1", part.equipmentsListView.Items.Single().Data.Id);
			Tests.Menu.PopupJobTests.Click(part.toggleEquipmentButtons[0], "_baseButton");
			Assert.True(RunUntil(() => Player.equipment.GetEquipmentInSlot("m1", 1) != null), Log);
			Assert.Equal("rocket-1", Player.equipment.GetEquipmentInSlot("m1", 1).Id);
		}

		// The equip screen's shop tab, clicked from the depot tab, is the selected one, and the depot
		// tab no longer is.
		[AppJob]
		public void TheEquipScreensClickedTabIsTheSelectedOne()
		{
			var tabs = Depot().weaponListTabs.tabButtons;
			var texture = new Texture2D(1, 1);
			foreach (BaseTabButton tab in tabs)
			{
				tab.selectedSprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero);
				tab.unSelectedSprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero);
			}

			MenuWindowJobTests.Click(tabs[1]);

			Assert.True(tabs[1].isSelected);
			Assert.False(tabs[0].isSelected);
		}

		// The equip screen's depot tab, given a text for each state, shows its disabled text once
		// disabled, and its unselected text once enabled again.
		[AppJob]
		public void TheEquipScreensTabShowsTheTextOfItsState()
		{
			var part = Shop();
			BaseTabButton depot = part.weaponListTabs.tabButtons[0];
			depot.useDifferentText = true;
			depot.selectedTextKey = "hangar/upgrade_time";
			depot.unselectedTextKey = "clan/button_make_gift";
			depot.disabledTextKey = "squad/squadwindow_button_changeleader";

			part.weaponListTabs.DisableTab(0);
			Assert.Equal(Game.Localization.Localization.GetText(depot.disabledTextKey, true), depot.tabText.text);
			depot.Enable(true);
			Assert.Equal(Game.Localization.Localization.GetText(depot.unselectedTextKey, true), depot.tabText.text);
		}

		// The equip screen's shop tab for the garage's mech's empty slot, once its fade ends: the two
		// weapons on sale.
		private static WeaponEquipUIScreenPart Shop()
		{
			return EquipScreen(1, 1);
		}

		// The equip screen's depot tab for the garage's mech's first slot, once its fade ends: the gun
		// in the slot, then the free rocket launcher.
		private static WeaponEquipUIScreenPart Depot()
		{
			return EquipScreen(0, 0);
		}

		// The equip screen for the garage's mech's slot, on its tab (the depot's owned weapons, the
		// shop's new ones), listing two weapons.
		private static WeaponEquipUIScreenPart EquipScreen(int slot, int tab)
		{
			Garage();
			Tests.Menu.PopupJobTests.Click(Part<HangarViewUIScreenPart>(), "_equipMechButton");
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.MechEquip)), Log);
			MenuWindowJobTests.Click(Part<EquipSlotsUIScreenPart>().GetComponentsInChildren<UIWeaponEquipSlotController>()[slot]);
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.ChangeEquipment)), Log);
			var part = Part<WeaponEquipUIScreenPart>();
			MenuWindowJobTests.Click(part.weaponListTabs.tabButtons[tab]);
			Assert.True(RunUntil(() => part.equipmentsListView.Items.Count == 2 && part.equipmentsListView.Items[0].Data.IsNew == (tab == 1)
				&& !MenuContext.CoreGameUI.UIRoot.FadeInOutController.canvasGroup.gameObject.activeSelf), Log);
			return part;
		}

		// A click on the equip screen's action button sends its request to the route, and its weapon
		// is bought or equipped; then the player's weapons are as the server keeps them, for the other
		// jobs.
		private static void Sends(string route, ShopActionButtonController button, System.Func<bool> done)
		{
			AppJobs.Host.Server.Received.TryRemove(route, out _);
			try
			{
				Tests.Menu.PopupJobTests.Click(button, "_baseButton");
				Assert.True(RunUntil(() => AppJobs.Host.Server.Received.ContainsKey(route) && done()), Log);
			}
			finally
			{
				Player.equipment.LoadEquipment(null, null);
				Assert.True(RunUntil(() => Player.equipment.GetServerEquipment("gun-2") == null && Player.equipment.GetEquipmentInSlot("m1", 0).Id == "gun-1"), Log);
			}
		}

		// The shop's second weapon, the rocket launcher, bought.
		private static bool Bought()
		{
			return Player.equipment.GetServerEquipment("gun-2") != null;
		}

		// The depot's second weapon, the rocket launcher, equipped in the first slot.
		private static bool Equipped()
		{
			return Player.equipment.GetEquipmentInSlot("m1", 0).Id == "rocket-1";
		}

		// The equip screen's shop lists the weapons on sale, the first, the gun, shown with its name,
		// stats (its range too) and (its info) description, with no upgrade button; its buy, with too
		// little silver, offers the conversion at the server's price, whose buy converts and sends the
		// purchase: the bought gun is in the slot.
		[AppJob]
		public void TheShopTabListsTheWeaponsOnSaleWithTheirInfoAndBuysOne()
		{
			var part = Shop();
			string[] rows = ListJobTests.Rows<EquipmentView>(part.equipmentsListView);
			Assert.Contains("gun", rows[0]);
			Assert.Contains("rocket", rows[1]);
			Assert.Contains(part.equipmentInfoPanel.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == "60");
			Assert.Contains(part.equipmentInfoPanel.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == "100");
			Assert.True(part.buyButton.gameObject.activeInHierarchy);
			Assert.False(part.upgradeButton.gameObject.activeInHierarchy);
			var info = (UniversalPopup)Tests.Menu.PopupJobTests.Opened("info", () => { Tests.Menu.PopupJobTests.Click(part, "infoButton"); return null; });
			Assert.Contains(info.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == "gun desc");
			info.Close();
			Assert.True(RunUntil(() => info == null && part.gameObject.activeInHierarchy), Log);

			Tests.Menu.PopupJobTests.Click(part.buyButton, "_baseButton");

			ConversionPopup conversion = null;
			Assert.True(RunUntil(() => (conversion = Object.FindObjectOfType<ConversionPopup>()) != null && conversion.ButtonsContainer.ButtonList[1].HasPrice), Log);
			Assert.Contains("20", conversion.ButtonsContainer.ButtonList[1].transform.Find("_priceText").GetComponent<UnityEngine.UI.Text>().text);
			try
			{
				Tests.Menu.PopupJobTests.Click(conversion.ButtonsContainer.ButtonList[1], "_button");
				Assert.True(RunUntil(() => Player.equipment.GetEquipmentInSlot("m1", 1) != null), Log);
				Assert.Equal("gun-2", Player.equipment.GetEquipmentInSlot("m1", 1).Id);
			}
			finally
			{
				// The player's weapons as the server keeps them, for the other jobs.
				Player.equipment.LoadEquipment(null, null);
				Assert.True(RunUntil(() => Player.equipment.GetServerEquipment("gun-2") == null), Log);
			}
		}

		// In the equip screen's shop a tap on the second weapon's row selects it: its buy shows its
		// price, and buys it; in the depot, the equip of the weapon a tap selects equips it.
		[AppJob]
		public void ATapOnAWeaponsRowSelectsIt()
		{
			var part = Shop();

			MenuWindowJobTests.Click(part.equipmentsListView.Items[1]);

			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 1 && !part.equipmentsListView.Focusing), Log);
			Assert.Contains("100", ListJobTests.Rows<UnityEngine.UI.Text>(part.buyButton));
			Sends("equipment/add", part.buyButton, Bought);
			part = Depot();
			MenuWindowJobTests.Click(part.equipmentsListView.Items[1]);
			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 1 && !part.equipmentsListView.Focusing), Log);
			Sends("equipment/equip", part.toggleEquipmentButtons.Single(button => button.gameObject.activeInHierarchy), Equipped);
		}

		// The equip screen's arrows select the next weapon and the one before; the buy of the shop's
		// weapon an arrow selects buys it, the equip of the depot's equips it.
		[AppJob]
		public void TheWeaponArrowsSelectTheNextAndThePreviousWeapon()
		{
			var part = Shop();

			Tests.Menu.PopupJobTests.Click(part, "OnRightArrowClicked");

			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 1 && !part.equipmentsListView.Focusing), Log);
			Tests.Menu.PopupJobTests.Click(part, "OnLeftArrowClicked");
			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 0 && !part.equipmentsListView.Focusing), Log);
			Tests.Menu.PopupJobTests.Click(part, "OnRightArrowClicked");
			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 1 && !part.equipmentsListView.Focusing), Log);
			Sends("equipment/add", part.buyButton, Bought);
			part = Depot();
			Tests.Menu.PopupJobTests.Click(part, "OnRightArrowClicked");
			Assert.True(RunUntil(() => part.equipmentsListView.SelectedItemIndex == 1 && !part.equipmentsListView.Focusing), Log);
			Sends("equipment/equip", part.toggleEquipmentButtons.Single(button => button.gameObject.activeInHierarchy), Equipped);
		}

		// The festival's entry point in the hangar opens the festival, whose roll shows its rewards,
		// each in its rarity's colour (a rare one's, the third rank's), whose resource panel its
		// currency's row, and whose link's button opens its link.
		[AppJob]
		public void TheFestivalEntryPointOpensTheFestivalsRoll()
		{
			Garage();
			var entry = Part<HangarViewUIScreenPart>().GetComponentInChildren<Festivals.FestivalEntryPoint>();

			Tests.Menu.PopupJobTests.Click(entry, "");

			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.PermanentGacha)), Log);
			FestivalRollElement[] rolls = null;
			Assert.True(RunUntil(() => (rolls = Part<FestivalScreenPart>().GetComponentsInChildren<FestivalRollElement>()).Length > 0), Log);
			Assert.Contains(rolls[0].GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == UIUtils.GetFormattedStringForMoney(100));
			Assert.True(RunUntil(() => Object.FindObjectOfType<FestivalSubPanel>() != null), Log);
			// Its background and frame.
			var element = rolls[0].transform.Find("_element");
			Color rare = Game.Utils.PromotionUtils.GetLevelColor32(2);
			Assert.Equal((rare, rare), (element.Find("_bgImage").GetComponent<UnityEngine.UI.Image>().color, element.Find("_glowFrame").GetComponent<UnityEngine.UI.Image>().color));

			Tests.Menu.PopupJobTests.Click(Part<FestivalScreenPart>(), "_socialButton." + global::Host.GameHost.LinkStyle);

			Assert.Contains("https://festival.example/", Application.OpenedUrls);
		}

		// The start button, with a new game mode on, offers the modes; the new mode's hint button
		// shows the battle mode hint.
		[AppJob]
		public void TheNewModesHintButtonShowsTheBattleModeHint()
		{
			Garage();
			ScreenJobTests.PressPlay();
			ChooseGameModePopup modes = null;
			Assert.True(RunUntil(() => (modes = Object.FindObjectOfType<ChooseGameModePopup>()) != null), Log);

			Tests.Menu.PopupJobTests.Click(modes, "_newModeHintButton");

			UniversalPopup hint = null;
			Assert.True(RunUntil(() => (hint = Object.FindObjectsOfType<UniversalPopup>().FirstOrDefault(p => p.name.StartsWith("BattleModeHintPopup"))) != null), Log);
			Assert.Contains(hint.GetComponentsInChildren<UnityEngine.UI.Text>(), text => text.text == Game.Localization.Localization.GetText(ModeNamingUtils.GetModeLeagueTooltipKey(BattleMechs.Client.Api.V1.Matchmaking2.GameMode.KING_OF_THE_HILL)));
			hint.Close();
			modes.Close();
		}

		// The app paused in the garage and resumed at once stays as it was; resumed after longer than
		// its minimal delay (5 s) the game reloads to the menu, which loads the player again. On the
		// bank (left for the store's payment) it stays as it was.
		[AppJob]
		public void ResumedAfterALongPauseTheGameReloadsToTheMenu()
		{
			Garage();
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			Assert.True(Player.isLoaded);
			Tests.Menu.PopupJobTests.Click(Manager.GetComponentInChildren<GoldSubPanel>(), "PlusButton");
			Assert.True(RunUntil(() => ScreenJobTests.Showing(Screen.Bank)), Log);
			EngineLoop.Pause(true);
			System.Threading.Thread.Sleep(6000);
			EngineLoop.Pause(false);
			Assert.True(Player.isLoaded && ScreenJobTests.Showing(Screen.Bank));
			Garage();
			var menu = Object.FindObjectOfType<CoreGameUIRoot>();

			EngineLoop.Pause(true);
			System.Threading.Thread.Sleep(6000);
			EngineLoop.Pause(false);

			Assert.False(Player.isLoaded);
			Assert.True(RunUntil(() => menu == null && Player.isLoaded && Object.FindObjectOfType<CoreGameUIRoot>() != null, 600), Log);
		}
	}

	[Collection("Engine")]
	public class MenuPartJobProcessTests
	{
		[Fact]
		public void TheMenuPartJobsPassInAStartOfTheirOwn()
		{
			AppJobs.RunInOwnProcess(typeof(MenuPartJobTests));
		}
	}
}
