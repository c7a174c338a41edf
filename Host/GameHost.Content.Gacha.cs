// The looks the gacha's, the festival's and the buffs' parts take from their values, set on the
// content the other tables build (GameHost.Content.Screens.cs, .Popups.cs, .MenuParts.cs): the
// festival's rewards' rarity colours, the tints their switchers pick by the ids their callers pass
// and the happenings' link button of their social buttons. The table gives only what the code
// cannot tell: the colours and the link's style.
using System.Linq;
using UnityEngine;
using WWR.UI.Components;

namespace Host
{
	public sealed partial class GameHost
	{
		/// <summary>The style of a happening's link (its ExternalLinks.styleKey), the social button's variant showing it.</summary>
		public const string LinkStyle = "fb";

		// A gacha reward's rarities, by the ids its messages give them, from the most common: each in
		// the colour of the rank of its place (PromotionUtils' palette).
		private static readonly string[] Rarities = { "NORMAL", "UNUSUAL", "RARE", "SELDOM" };

		/// <summary>The colour of a gacha reward's rarity (its id in Rarities), its rank's.</summary>
		public static Color RarityColor(string rarity)
		{
			return global::Game.Utils.PromotionUtils.GetLevelColor32(System.Array.IndexOf(Rarities, rarity));
		}

		/// <summary>The colour of a buff's type (the buff shop's modes but the active one).</summary>
		public static Color BuffColor(MVCS.Model.BuffShopMode type)
		{
			return type == MVCS.Model.BuffShopMode.Battle ? Color.red : type == MVCS.Model.BuffShopMode.Defence ? Color.blue : Color.yellow;
		}

		private static void RegisterGacha()
		{
			// A festival reward's background and frame take its rarity's colour (common, uncommon,
			// rare, very rare, as the ranks), in the roll, the history and the chests' drops.
			foreach (UI_2._0.Specials.Festival.FestivalBaseElement element in _prefabs.GetComponentsInChildren<UI_2._0.Specials.Festival.FestivalBaseElement>(true))
				foreach (var (field, rank) in new[] { ("_common", 0), ("_uncommmon", 1), ("_rare", 2), ("_veryrare", 3) })
					Set(element, field, (Color)global::Game.Utils.PromotionUtils.GetLevelColor32(rank));

			// The switchers' tints, by the ids their callers pass: a gacha reward's rarity (its card's
			// and its board cell's backs, the reward popup's glow), a buff's type (its row's, its
			// popups' and its reward's backs).
			TintEnetry[] rarities = Rarities.Select(id => new TintEnetry { Id = id, Color = RarityColor(id) }).ToArray();
			TintEnetry[] buffs = new[] { MVCS.Model.BuffShopMode.Battle, MVCS.Model.BuffShopMode.Defence, MVCS.Model.BuffShopMode.Farm }
				.Select(type => new TintEnetry { Id = type.ToString(), Color = BuffColor(type) }).ToArray();
			foreach (TintSwitcher tint in _prefabs.GetComponentsInChildren<TintSwitcher>(true))
				if (tint.name == "#rarityBack" || tint.name == "#entireItemBack")
					Set(tint, "_tints", rarities);
				else if (tint.name == "#baff-back")
					Set(tint, "_tints", buffs);
			SetPath(Loaded<GameUI.GenericRewardPopup>(GameUI.GenericRewardPopup.GachaPrefabPath), "_glowImage._tints", rarities);
			SetPath(Loaded<GameUI.BuffListElement>("UI/ListElements/BuffListElement"), "_bg._tints", buffs);
			SetPath(Loaded<MVCS.View.Buffs.BuffConflictPopupView>("UI/Popups/BuffConflictPopup"), "_color._tints", buffs);
			SetPath(Loaded<MVCS.View.Buffs.BuffInfoPopupView>("UI/Popups/BuffInfoPopup"), "_color._tints", buffs);

			// A social button's variant of the happenings' link style, shown for a link of that style;
			// on the festival screen and its notices, its click opens the link.
			foreach (GameUI.SocialButton social in _prefabs.GetComponentsInChildren<GameUI.SocialButton>(true))
			{
				SetPath(social, "_buttons", new[] { new Part("UnityEngine.UI.Button", ("name", LinkStyle)) });
				var festival = social.transform.parent.GetComponents<MonoBehaviour>().FirstOrDefault(part => part.GetType().GetMethod("OnInfoButtonClick") != null);
				if (festival != null)
					Listen(festival, ((UnityEngine.UI.Button[])ValueAt(social, "_buttons"))[0], new Handler("OnInfoButtonClick"));
			}
		}
	}
}
