// The popups and windows the code loads by path, the parts they load (their buttons, list elements and
// view configs) and the definition assets, each made by the one builder (GameHost.Content.Builder.cs):
// a blank object holding the class the code fetches from the path, its serialized fields filled from
// their types, with the children its views find by name. Every window also refers to the dialog
// behaviour prefab of its kind, and holds an OK and a close button linked to its OnOKButtonClick and
// OnHideButtonClick, as the editor links them, and its own controls (Controls, by its class) linked to
// theirs. The table below gives only what the code cannot tell: a path whose class has another name,
// the editor's links of buttons to handlers, an animation's event and the values a job needs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		// The paths whose class is the one the path's last name names.
		private static readonly string[] Windows =
		{
			"UI/Popups/AboutPopup", "UI/Popups/AccountDetailsBuyPopup", "UI/Popups/AccountSuspendedPopup", "UI/Popups/AppStoreUpdatePopup",
			"UI/Popups/ChangeSquadLeadershipPopup", "UI/Popups/ClanErrorPopup",
			"UI/Popups/ClanExpansionInfoPopup", "UI/Popups/ClanPlayerBasePopup", "UI/Popups/ClanSettingsPopup", "UI/Popups/CreateClanPopup",
			"UI/Popups/DronPopup", "UI/Popups/DronSalePopup", "UI/Popups/DronStarterPopup", "UI/Popups/DuelChangePreferencesPopup",
			"UI/Popups/EditClanSloganPopup", "UI/Popups/FeedbackPopup", "UI/Popups/FeedbackTestPopup", "UI/Popups/FestivalCompensationPopup",
			"UI/Popups/FestivalHistoryPopup", "UI/Popups/FestivalMoneyGiftPopup", "UI/Popups/FestivalSuperGamePopup",
			"UI/Popups/FreePremiumPopup", "UI/Popups/Gacha/LotteryStartPopup", "UI/Popups/GameCenterPopup",
			"UI/Popups/LeagueListPopup", "UI/Popups/LeagueRewardPopup", "UI/Popups/LevelUpPopup",
			"UI/Popups/MechStarterPopup", "UI/Popups/OffersPopup", "UI/Popups/OpenSettingsPopup",
			"UI/Popups/PCVersion/ScreenPreferencesPopup", "UI/Popups/PresetsChoosePopup", "UI/Popups/PromotionPopup", "UI/Popups/PushConfirmationPopup",
			"UI/Popups/QuestRewardPopup", "UI/Popups/RateUsPopup", "UI/Popups/ReferralBonusPopup", "UI/Popups/RetargetingBonusPopup",
			"UI/Popups/SaleConfirmationPopup", "UI/Popups/SalePopup", "UI/Popups/SetMinRatingPopup",
			"UI/Popups/Shards/ShardsBankPopup", "UI/Popups/Shards/ShardsInfoPopup", "UI/Popups/Shards/ShardsPurchasedPopup",
			"UI/Popups/Shards/ShardsSellPopup", "UI/Popups/Shards/ShardsRobotPurchasedPopup", "UI/Popups/SupportTopicSelectorPopup",
			"UI/Popups/VideoBonusPopup", "UI/Popups/WelcomeBonusCustom", "UI/Popups/WinBonusPopup", "UI/Popups/YouTubeWelcomeBonusPopup", "UI/Offers/OfferPurchaseConfirmationPopup",
			"UI/ClanQuestsStatusPopup", "UI/Popups/GenericCurrencyPurchasedPopup", "UI/Popups/SelectCountryPopup",
		};

		// The universal popup and the popups built on it.
		private static readonly string[] UniversalPopups =
		{
			"UI/Popups/UniversalPopup", "UI/Popups/ErrorPopup", "UI/Popups/ClanGiftPopup", "UI/Popups/FastSkipUpgradePopup", "UI/Popups/ConversionPopup",
			"UI/Popups/ClanNotificationPopup", "UI/Popups/ConfirmationPopupWithPlayerInfo", "UI/Popups/IAPPurchasedPopup", "UI/Popups/SquadNotificationPopup",
		};

		// The parts the popups load whose class the path's last name names (the screens build the
		// other list elements).
		private static readonly string[] Parts =
		{
			"UI/ListElements/League/LeagueListElement", "UI/ListElements/LevelUp/CurrencyWelcomeBonusListElement", "UI/ListElements/LevelUp/EmptyLevelUpListElement",
			"UI/ListElements/LevelUp/EquipmentLevelUpListElement", "UI/ListElements/LevelUp/FeatureLevelUpListElement", "UI/ListElements/LevelUp/MechLevelUpListElement",
			"UI/ListElements/LevelUp/PremiumWelcomeBonusListElement",
		};

		// The windows' own controls beside their OK and close, linked to their handlers as the editor links
		// them, by the window's class (or a class it is made from): each handler with the field holding its
		// control (a button, or another object or event made one), or with none where no field shows it (a
		// button named after it).
		private static readonly Dictionary<string, (string Field, string Method)[]> Controls = new Dictionary<string, (string Field, string Method)[]>
		{
			{ "AccountDetailsBuyPopup", new[] { ("_purchaseButton", "Purchase") } },
			{ "AccountSuspendedPopup", new[] { ((string)null, "OnContactSupportClick") } },
			// The rename popup's field, tapped (focused) or typed in, restarts its check; its close is ignored meanwhile.
			{ "ChangeNicknamePopup", new[] { ("_inputText", "OnInputGotFocus"), ("_inputText.onValueChanged", "OnInputValueChanged"), (null, "OnCloseButtonClick") } },
			// The game modes' buttons: the random mode's (its label), the new mode's and the skirmish's (shown while they are open).
			{ "ChooseGameModePopup", new[] { ("_randomModeButtonText", "FindRandomMatch"), ("_newModeAvailable", "FindNewModeMatch"), ("_skirmishAvailable", "FindSkirmishMatch") } },
			{ "FacebookConflictPopup", new[] { ((string)null, "Attach") } },
			{ "FacebookNeedToLoginPopup", new[] { ((string)null, "OnConnectFacebookClick") } },
			// Every festival notice: its social button shows the festival's link, its open button the festival.
			{ "FestivalInfoPopup`1", new[] { ("_socialButton", "OnInfoButtonClick"), (null, "OnOpenButtonClick") } },
			{ "FestivalMoneyGiftPopup", new[] { ((string)null, "SendGift") } },
			{ "GameCenterPopup", new[] { ("_battleTagPanel", "CopyBattleTag") } },
			{ "PresetsChoosePopup", new[] { ((string)null, "OnInfoClicked") } },
			{ "PromotionPopup", new[] { ("_okButton._baseButton", "TryPromoteItem"), (null, "ShowPromotionStatList") } },
			{ "PromotionStatsListPopup", new[] { ("_okButton._baseButton", "TryPromoteItem") } },
			{ "RateUsPopup", new[] { ((string)null, "OnLaterButtonClick") } },
			{ "ReferralBonusPopup", new[] { ((string)null, "OnOkClick") } },
			{ "SaleConfirmationPopup", new[] { ("okButton", "OnSellClick"), (null, "OnCloseClick") } },
			{ "SalePopup", new[] { ((string)null, "OnSellClick") } },
			{ "ScreenPreferencesPopup", new[] { ("_selectBtn", "OnSelectClick") } },
			{ "ShardsSellPopup", new[] { ("_plusButton", "OnPlusClicked"), ("_minusButton", "OnMinusClicked"), ("_okButton", "OnSellClicked") } },
			{ "VideoBonusPopup", new[] { ((string)null, "OnButtonClick") } },
		};

		// The dialog behaviour prefabs, by the window's field that names their kind (the base one for the rest).
		private static Dictionary<string, GameUI.DialogBehaviour> _behaviours;

		private static void RegisterPopups()
		{
			_behaviours = new Dictionary<string, GameUI.DialogBehaviour>
			{
				{ "BaseBehaviourPrefab", Behaviour("GameUI.DialogBehaviour", ("HideOnBGClick", true)) },
				{ "_dialogWithUnclickableBgPopupBehaviour", Behaviour("GameUI.DialogBehaviour") },
				{ "_interruptDialogsBehaviour", Behaviour("GameUI.DialogBehaviour") },
				{ "_systemPopupBehaviour", Behaviour("GameUI.SystemPopup") },
				// An information popup may show on any screen, also while the player idles there.
				{ "_infoPopupBehaviour", Behaviour("GameUI.InfoPopup", ("HideOnBGClick", true), ("CanShowInIdle", true), ("useScreenBlacklist", true)) },
			};
			Prefab("UI/EmptyCanvas").AddComponent<Canvas>();
			foreach (string path in Windows)
				Popup(path, null);
			foreach (string path in Parts)
				Popup(path, null);
			foreach (string path in UniversalPopups)
				Popup(path, null, ("_hideButton", new Handler("OnHideButtonClick")));
			Popup("UI/Popups/InfluenceRobotsPopup", "GameUI.UniversalPopup", ("_hideButton", new Handler("OnHideButtonClick")));
			// The popup buttons, each with its loading, hidden but on the one that shows it.
			foreach (string path in new[] { "UI/Popups/ButtonForPopup", "UI/Popups/ButtonForPopupGreen", "UI/Popups/LockedButtonForPopup", "UI/Popups/LockedMinRatingButtonForPopup", "UI/Popups/MinRatingButtonForPopup", "UI/Popups/FacebookButton" })
				Build(path, "GameUI.ButtonForPopup", ("_button", new Handler("OnClickButton")), ("_loadingAnimationObject", Hidden));
			Build("UI/Popups/LoadingButtonForPopup", "GameUI.ButtonForPopup", ("_button", new Handler("OnClickButton")));
			// The rename popup checks the name typed when its field's editing ends.
			Popup("UI/Popups/ChangeNicknamePopup", null, ("_inputText.onEndEdit", new Handler("OnInputLostFocus")));

			// The buff conflict popup colours the new buff's values as better (or as good) or worse.
			Popup("UI/Popups/BuffConflictPopup", "MVCS.View.Buffs.BuffConflictPopupView", ("_goodChangeColor", Color.green), ("_badChangeColor", Color.red));
			Popup("UI/Popups/BuffInfoPopup", "MVCS.View.Buffs.BuffInfoPopupView");
			Popup("UI/Popups/BuffShopDetailsPopup", "MVCS.View.Buffs.BuffShopDetailsPopupView");
			Popup("UI/Popups/ChangeDuelTeamLeaderPopup", "GameUI.DuelChangeTeamLeaderPopup");
			Popup("UI/Popups/ChestDropListPopup", "MVCS.View.Chest.ChestRewardDetailsPopup");
			Popup("UI/Popups/BattleChestRewardDetailEffect", "MVCS.View.Chest.ChestRewardEffectPopup");
			Popup("UI/Popups/RegularChestRewardDetailEffect", "MVCS.View.Chest.ChestRewardEffectPopup");
			Popup("UI/Popups/ClanMenuPopup", "GameUI.ClanBasePopup");
			Popup("UI/Popups/DuelIDInvitePopup", "GameUI.DuelInviteByIdPopup");
			Popup("UI/Popups/FBFriendGiftPopup", "GameUI.FbFriendGiftPopup");
			Popup("UI/Popups/FBFriendsListPopup", "GameUI.InvitableFriendsListPopup");
			Popup("UI/Popups/FBInviteGiftPopup", "GameUI.FacebookNeedToLoginPopup");
			Popup("UI/Popups/FBLoginPopup", "GameUI.FacebookConflictPopup");
			Popup("UI/Popups/FBPlatformPopup", "GameUI.FacebookPlatformPopup");
			// The festival popups of each mode, a permanent festival's holding the same class.
			foreach (string mode in new[] { "Announce", "Start", "AboutToFinish", "Finish", "BeforeCompensation" })
				Popup("UI/Popups/Festival/Festival" + mode + "Popup", null);
			foreach (string mode in new[] { "Start", "AboutToFinish", "Finish", "BeforeCompensation" })
				Popup("UI/Popups/Festival/Permanent" + mode + "Popup", "GameUI.Festival" + mode + "Popup");
			Popup("UI/Popups/FestivalOpenAllPopup", "GameUI.FestivalHistoryPopup");
			Popup("UI/Popups/Gacha/RefreshGachaPopup", "MVCS.View.Gacha.Popup.Reset.ResetGachaPopup");
			// The game mode choice's new mode shows its not-available view only in a squad or once its timer ends.
			Popup("UI/Popups/ChooseGameModePopup", null, ("_newModeNotAvailable", Hidden));
			// The league popup's chest block shows when chests are on, as it is set up.
			Popup("UI/Popups/LeagueInfoPopup", null, ("#chestRewardContainer", Hidden));
			Popup("UI/Popups/MinRatingToJoinClanChanged", "MinRatingChangedPopup");
			Popup("UI/Popups/PromotionsLevelList", "GameUI.PromotionStatsListPopup");
			Popup("UI/Popups/SelectionModePopup", "GameUI.SelectModePopup");
			Popup("UI/Popups/SpecialOfferPopup", "Game.Offers.UI.OffersPopup");
			// The upgrade popup changes its buy button's picture by id; its skip is a video of the upgrade's placement.
			// Its labels: the upgrade time's label and time, the level required and the new level; a
			// trait's value and its gain, each with its unit.
			Popup("UI/Popups/Upgrade/UpgradePopup", null, ("_buyButton", new Part("GameUI.ShopActionButtonController", ("", new Part("UnityEngine.UI.Image")))),
				("_skipButton._placement", VideoAdInGame.UpgradePopupProgress), ("_upgradeTimeLabel._format", "{0} {1}"), ("_requiredLevelLabel._format", "{0}"), ("_levelUpText._format", "{0}"));
			SetPath(Loaded<MVCS.View.Upgrade.TraitItemWidget>("UI/Popups/Upgrade/UpgradePopup"), "_valueText._format", "{0} {1}");
			SetPath(Loaded<MVCS.View.Upgrade.TraitItemWidget>("UI/Popups/Upgrade/UpgradePopup"), "_deltaText._format", "+{0} {1}");
			// The loading splash is no dialog: the core UI shows and hides its picture.
			Popup("UI/Popups/LoadingPopup", null, ("BaseBehaviourPrefab", null));
			Popup("UI/Popups/PCVersion/ScreenResolutionListElement", "ResolutionListElement", ("_toggle.onValueChanged", new Handler("OnToogleValueChanged")));
			Popup("UI/ListElements/ChestDropListElement", "GameUI.FestivalHistoryElement");
			Popup("UI/Shards/ShardsShopElement", "GameUI.ShardsBankElement");
			// The offers' view configs (their look-ups in GameHost.Content.Windows.cs).
			foreach (string config in new[] { "CurrencyOfferItemViewConfig", "PriceViewConfig" })
				Popup("UI/Offers/" + config, null);
			foreach (string config in new[] { "FullSizeOfferItemCommonViewConfig", "HalfSizeOfferItemCommonViewConfig", "SimpleOfferItemCommonViewConfig" })
				Popup("UI/Offers/" + config, "Game.Offers.UI.OfferItemCommonViewConfig");
			foreach (string table in new[] { "OfferItemGroupViewOriginalLookUpTable", "OfferViewOriginalLookUpTable" })
				Popup("UI/Offers/" + table, "Game.Offers.UI.ViewOriginalLookUpTable");
			Animated(Popup("UI/Popups/FinalBattleChestPopup", null), "_anim", "Hide", "OnHided");
			Popup("UI/Popups/GenericCurrencyBuyPopup", "UI_2._0.Popups.BuyGenericCurrencyPopup");
			Clicks(Popup("UI/Popups/ScratchCards/ScratchCardsPopup", "MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPopup"), "ShowDetails", "ShowStores");
			// The licence popups show before the menu does, as system popups.
			Clicks(Popup("UI/Popups/Eula/EulaContentsPopup", null, ("BaseBehaviourPrefab", _behaviours["_systemPopupBehaviour"])), "AcceptEula", "Refresh");
			Clicks(Popup("UI/Popups/Eula/EulaNotificationPopup", null, ("BaseBehaviourPrefab", _behaviours["_systemPopupBehaviour"])), "ReadEula", "AcceptEula");
			Popup("UI/Popups/PremiumPopup", null, ("_premiumProductsSku", new List<string> { "premium_week", "premium_month" }));
			// The feedback's options with check boxes, each a toggle, which adds or takes away its tag (the
			// key of its label, sent as it is).
			var feedback = Loaded<GameUI.FeedbackPopup>("UI/Popups/FeedbackPopup");
			SetPath(feedback, "_optionTags", new[] { "feedback/option_bugs", "feedback/option_controls", "feedback/option_balance" });
			// The option template is a prefab of its own, not a shown child of the popup.
			Component option = Row("GameUI.FeedbackGridElement", false);
			SetPath(feedback, "_optionPrefab", option);
			Listen(option, ((UnityEngine.UI.Toggle)Built(option.gameObject, "UnityEngine.UI.Toggle")).onValueChanged, new Handler("OnValueChanged"));
			// The buffs block (built with the screens) of the game mode choice and the squad: its add button opens the buff shop.
			Clicks(Loaded<MVCS.View.Buffs.BattleBuffsView>("UI/Popups/Buffs/BuffsForBattleBlock"), "OnAddClick");
			RewardPopup();
			RegisterDefinitions();
		}

		// The definition assets: the bank's generic currencies (the lottery tokens and the festival's
		// currency, each sold as one product, with the tokens' icon), the currency icon and buff duration
		// ranges (none), the upgrade popup's settings and the scratch cards popup of every store.
		private static void RegisterDefinitions()
		{
			Func<string, string, Definitions.BankCurrencyDefinition> bank = (currency, sku) => Serialized<Definitions.BankCurrencyDefinition>(("_currencyId", currency),
				("_iaps", new List<Definitions.IapBankDefinition> { Serialized<Definitions.IapBankDefinition>(("_sku", sku), ("_viewId", "tokens")) }));
			BuildAsset("Definitions/BankDefinition", "Definitions.BankDefinition", ("_bankDefs", new List<Definitions.BankCurrencyDefinition> { bank("LUCKY_TOKEN", "tokens_100"), bank(FestivalCurrency, FestivalProduct) }),
				("_resourceSpriteCollection._resourceFolder", "UI/Bank/"), ("_resourceSpriteCollection._defaultViewId", "tokens"));
			Resources.Register("UI/Bank/tokens", (Sprite)Made(typeof(Sprite), _prefabs, "", 0, new List<Type>()));
			BuildAsset("Definitions/CurrencyIconRangesDefinition", "Definitions.CurrencyIconRangesDefinition");
			BuildAsset("Definitions/BuffDurationRangesDefinition", "Definitions.BuffDurationRangesDefinition");
			BuildAsset("UI/Popups/Upgrade/UpgradePopupSettings", "MVCS.View.Upgrade.UpgradePopupSettings", ("_screensMask", Enum.GetValues(typeof(GameUI.ScreensManager.Screens))));
			var selector = BuildAsset("UI/Popups/ScratchCards/ScratchCardsPathSelector", "MVCS.View.ScratchCards.ScratchCardsPopup.ScratchCardsPathSelector");
			Type pair = selector.GetType().GetNestedType("StorePopupPathPair", System.Reflection.BindingFlags.NonPublic);
			Array pairs = Array.CreateInstance(pair, Enum.GetValues(typeof(BattleMechs.Client.Message.Store)).Length);
			for (int i = 0; i < pairs.Length; i++)
				pairs.SetValue(Serialized(pair, ("Store", Enum.GetValues(typeof(BattleMechs.Client.Message.Store)).GetValue(i)), ("PopupPath", "UI/Popups/ScratchCards/ScratchCardsPopup")), i);
			Set(selector, "_storePopupPathPairs", pairs);
		}

		// The reward popup (GenericRewardPopup.Create): its OK button plays its hide animation, which ends
		// by closing it; a blank effect for each type of reward.
		private static void RewardPopup()
		{
			GameObject effect = Child(_prefabs, "RewardEffect");
			var effects = new List<GameUI.GenericRewardPopup.EffectEntity>();
			foreach (string type in new[] { "CURRENCY", "EQUIP", "MECH", "PREMIUM", "SHARD", "BUFF" })
				effects.Add(new GameUI.GenericRewardPopup.EffectEntity { Id = type, Effect = effect });
			Animated(Popup(GameUI.GenericRewardPopup.GachaPrefabPath, null, ("_effects", effects), ("#confirmButton", new Handler("OnOkButtonClick"))), "_anim", "Hide", "OnHided");
		}

		/// <summary>
		/// Builds the prefab at path holding the class (null: the one the path's last name names) with
		/// the values given, its rows of buttons in a column; a window refers to its dialog behaviours
		/// and holds its own controls (Controls) and its OK and close buttons.
		/// </summary>
		private static Component Popup(string path, string className, params (string Field, object Value)[] values)
		{
			Component root = Build(path, className ?? ClassNamed(path.Substring(path.LastIndexOf('/') + 1)).FullName, values);
			// A row of popup buttons is in a column, which sizes the row.
			foreach (GameUI.HorizontalButtonsForPopup row in root.GetComponentsInChildren<GameUI.HorizontalButtonsForPopup>(true))
				if (row.transform.parent.GetComponent<UnityEngine.UI.VerticalLayoutGroup>() == null)
					row.transform.parent.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
			if (!(root is GameUI.Window))
				return root;
			foreach (System.Reflection.FieldInfo f in SerializedFields(root.GetType()))
				if (f.FieldType == typeof(GameUI.DialogBehaviour) && f.GetValue(root) != null && ((Component)f.GetValue(root)).transform.parent == root.transform)
					SetPath(root, f.Name, _behaviours.ContainsKey(f.Name) ? _behaviours[f.Name] : _behaviours["BaseBehaviourPrefab"]);
			(string Field, string Method)[] controls;
			for (Type t = root.GetType(); t != typeof(GameUI.Window); t = t.BaseType)
				if (Controls.TryGetValue(t.Name, out controls))
					foreach (var control in controls)
						LinkControl(root, control.Field, control.Method);
			return Clicks(root, "OnOKButtonClick", "OnHideButtonClick");
		}

		// Links the root's control to its handler: the field holding it (a button, or another object or
		// event made one), or none: a button of its own, named after the handler.
		private static void LinkControl(Component root, string field, string method)
		{
			if (field == null)
				Clicks(root, method);
			else
				SetPath(root, field, new Handler(method));
		}

		// The game's component class of the name.
		private static Type ClassNamed(string name)
		{
			return Array.Find(Game.GetTypes(), t => t.Name == name && typeof(Component).IsAssignableFrom(t));
		}

		// A button for each of the root's handlers, named after it and linked to it as the editor links it.
		private static Component Clicks(Component root, params string[] methods)
		{
			foreach (string method in methods)
				Listen(root, BlankChild(root.gameObject, method), new Handler(method));
			return root;
		}

		// The root's own animator for the field, whose trigger's animation ends with the message, as its clip's event.
		private static void Animated(Component root, string field, string trigger, string message)
		{
			var animator = root.gameObject.AddComponent<Animator>();
			Set(animator, "m_EndMessages", new Dictionary<string, string> { { trigger, message } });
			SetPath(root, field, animator);
		}

		// A dialog's behaviour prefab (with no resource panel) with the values given, instantiated by the window it serves.
		private static GameUI.DialogBehaviour Behaviour(string className, params (string Field, object Value)[] values)
		{
			return (GameUI.DialogBehaviour)Built(Child(_prefabs, className), className, values.Prepend(("ResourceSettings", (object)null)).ToArray());
		}

		// A serializable class with the values given.
		private static T Serialized<T>(params (string Field, object Value)[] values)
		{
			return (T)Serialized(typeof(T), values);
		}

		private static object Serialized(Type type, params (string Field, object Value)[] values)
		{
			object made = Activator.CreateInstance(type, true);
			foreach (var value in values)
				Set(made, value.Field, value.Value);
			return made;
		}
	}
}
