// The menu's parts the start, screens, rows and popups hold (the loading background, the skin, the
// bank's rows and promo rows, the quest rows' reward and subscribe buttons, the equip slots and
// equipment rows, the festival's entry point and roll with its prize's animation, the battle mode
// hint's button), made by the one builder
// (GameHost.Content.Builder.cs) on the content the other tables build. The table gives only what the
// code cannot tell: the class a prefab holds, the editor's links of buttons to handlers and the
// values a job needs.
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The full id of the mech's skin the skins' provider lists.</summary>
		public const string RedSkin = MechType + "_red";

		/// <summary>The id of the festival's entry point in the hangar.</summary>
		public const string FestivalEntryPoint = "festival";

		private const string EquipmentRow = "UI/ListElements/EquipmentView";

		private static void RegisterMenuParts()
		{
			// The loading background the start shows until the menu's first screen fades in: a logo
			// kept over the scene loads, its splash fitted to its picture and a turning spinner.
			GameObject background = (GameObject)Resources.Load("UI/gamebg");
			background.AddComponent<RectTransform>();
			background.AddComponent<Canvas>();
			Built(background, "GameUI.LogoShower");
			Built(BlankChild(background, "Splash"), "ChangeLoadingSplash").GetComponent<UnityEngine.UI.RawImage>().texture = new Texture2D(16, 9);
			Built(BlankChild(background, "Spinner"), "LoadingRotation");

			// The mech's red skin: its description, named and pictured, listed by the skins' provider.
			Build("Skins/" + RedSkin, "Game.Skin.SkinDescription", ("_id", "red"), ("_locKey", "skins/red"), ("_iconPath", "red"));
			_providers["_skinProviderObject"] = Provider<Game.Skin.SkinProviderAsset>("Skins/", RedSkin);

			// The bank's promo rows: a mech's and a gun's, each sold by its product, with its buy and
			// info buttons.
			GameObject promoRow = Clicks(Build("UI/ListElements/BankPromoListElement", "GameUI.BankPromoListElement"), "OnBuyButtonClicked", "OnInfoButtonClicked").gameObject;
			SetPath(Loaded<GameUI.BankPromoPart>("UI/Screens/BankPromo"), "_listItemPrefab", promoRow);
			SetPath(Loaded<GameUI.BankPromoPart>("UI/Screens/BankPromo"), "_elements", new[]
			{
				new GameUI.BankPromoPart.PromoElementInfo { id = 1, name = "promo/walker", sku = "promo_walker", fakeSku = "walker", requiredLevel = 1, discount = 50, typeId = MechType, equipmentIds = new string[0] },
				new GameUI.BankPromoPart.PromoElementInfo { id = 2, name = "promo/gun", sku = "promo_gun", fakeSku = "gun", requiredLevel = 1, discount = 30, typeId = "gun", isEquip = true, equipmentIds = new string[0] },
			});

			// A quest row's completed mark is its reward button.
			foreach (string row in new[] { "Common", "YouTube", "DreamSquad", "Facebook", "Festival", "Payment", "Tutorial" })
				SetPath(Loaded<GameUI.BaseQuestListElement>("UI/ListElements/" + row + "QuestListElement"), "_completedMark", new Handler("OnGetRewardClick"));
			SetPath(Loaded<GameUI.YoutubeQuestListElement>("UI/ListElements/YouTubeQuestListElement"), "_subscribeButton", new Handler("OnSubscribeButtonClick"));

			// The bank's rows buy their product; the banks' store notice sends to the store.
			foreach (string row in new[] { "BankInfoElement", "BankSCInfoElement", "BankPremiumInfoElement", "BankClanProductInfoElement", "BankClanPremiumInfoElement" })
				SetPath(Loaded<GameUI.BankInfoElement>("UI/InfoElements/" + row), "buyButton", new Handler("OnClicked"));
			foreach (string bank in new[] { "Bank", "BankClanmate", "BankFestival" })
				SetPath(Loaded<GameUI.BankLoginRequireController>("UI/Screens/" + bank), "redirectButton", new Handler("Redirect"));
			BankProducts();
			LeagueRewards();

			// The mech equip screen's slots, one a mount point of the mech, each opening its slot's
			// equipment; that screen's list of equipment rows with its focus and fade, its depot and
			// shop tabs.
			Part slot = new Part("GameUI.UIWeaponEquipSlotController", ("gameObject", new Handler("OnSlotClick")));
			SetPath(Loaded<GameUI.EquipSlotsUIScreenPart>("UI/Screens/MechEquip"), "_slots", new[] { slot, slot });
			Build(EquipmentRow, "GameUI.EquipmentView", ("gameObject", new Handler("OnClick")));
			Component equipment = Loaded<GameUI.WeaponEquipUIScreenPart>("UI/Screens/ChangeEquipment");
			SetPath(equipment, "weaponListTabs.tabButtons", Tabs(2));
			SetPath(equipment, "equipmentsListView", new Part("GameUI.EquipmentsListView", ("", new Part("GameUI.EquipmentsListViewConfig", ("_prefabPath", EquipmentRow),
				("_focusSpeed", 600f), ("_maxFadeDistance", 400f), ("_scale", 0.6f), ("_maxFade", 1f)))));
			ListRow(((GameUI.WeaponEquipUIScreenPart)equipment).equipmentsListView);

			// The festival's entry point among the hangar's gacha entry points, opening the permanent
			// gacha; the festival's roll of reward rows.
			Component hangar = Loaded<GameUI.HangarViewUIScreenPart>("UI/Screens/Garage");
			SetPath(hangar, "_gachaEntryPointsContainer#festival", new Part("Festivals.FestivalEntryPoint", ("_entryPointId", FestivalEntryPoint)));
			SetPath(hangar, "_gachaEntryPointsContainer#festival", new Handler("OnGachaClick"));
			Component roll = Build("UI/ListElements/FestivalRollElement", "GameUI.FestivalRollElement");
			// A prize's appearance (on the roll's row copied out of the roll), whose show clip shows its
			// background and shine, then ends.
			var prize = roll.gameObject.AddComponent<Animation>();
			AnimationClip show = Clip("Show", "ShowBg", "ShowShineEffect", "AnimationFinished"), hide = Clip("Hide");
			// Each clip set is kept among the animation's clips; the show clip is its default.
			prize.clip = hide;
			prize.clip = show;
			SetPath(roll, "_PrizeAppearanceAnimation", prize);
			SetPath(roll, "_showClip", show);
			SetPath(roll, "_hideClip", hide);
			SetPath(Loaded<GameUI.FestivalScreenPart>("UI/Screens/PermanentGacha"), "_scroll", new Part("CycledRollListData", ("ElementPrefab", roll), ("", new Part("CycledRollList", ("onValueChanged", new Handler("OnValueChanged"))))));

			// The battle mode popup's hint button shows the new mode's hint.
			SetPath(Loaded<GameUI.ChooseGameModePopup>("UI/Popups/ChooseGameModePopup"), "_newModeHintButton", new Handler("ShowLeagueHintPopup"));
		}

		// The component of the class on a prefab built already.
		private static T Loaded<T>(string path) where T : Component
		{
			return ((GameObject)Resources.Load(path)).GetComponentInChildren<T>(true);
		}
	}
}
