/*
 * Popup listing the contents of a chest, built through static factories that load a prefab and
 * fill its title, description text and reward grid. Battle-chest factories pass the league as the
 * title argument. Regular-chest factories pass the chest type and division and set the description
 * themselves. The battle reward variant also sets up an optional video-ad bonus and remembers a
 * "league_division" key. A video-ad click sends that key out through OnVideoAdClick, and the
 * mediator answers through OnUpgradeRewardResult. Closing is two-step: the buttons only start the
 * close animation, and Close runs when the hidden event fires.
 */
using System;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using BattleMechs.Client.Message.Gacha.Reward;
using Game;
using Game.Common;
using Game.Core;
using Game.Localization;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

namespace MVCS.View.Chest
{
    public class ChestRewardDetailsPopup : GameUI.WindowView
    {
        public readonly Signal<string> OnVideoAdClick = new Signal<string>();

        [SerializeField] private ChestDescriptionWidget _chestDescriptionWidget;
        [SerializeField] private VideoAdRewardWidget _videoAdRewardsWidget;
        [SerializeField] private Text _desc;
        [SerializeField] private RectTransform _grid;
        [SerializeField] private Button _okButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _videoAdButton;
        [SerializeField] private Image _yesIcon;
        [SerializeField] private Animator _animator;
        [SerializeField] private PersistentEvent _chestInfoHiddenEvent;

        /// <summary>
        /// Set only by CreateBattleChestReward; invoked from Close.
        /// </summary>
        private Action _onClose;
        /// <summary>
        /// Also set only by CreateBattleChestReward. For popups from the other factories it stays
        /// null and is still what a video-ad click dispatches.
        /// </summary>
        private string _chestType;
        private static readonly int CloseHash = Animator.StringToHash("Close");
        private const string PrefabPath = "UI/Popups/ChestDropListPopup";
        private const string ListElementPrefabPath = "UI/ListElements/ChestDropListElement";
        private const string ChestRestrictInfoTag = "regular_chests/restrict_info";
        private const string RegularChestOpenInfoTag = "regular_chests/open_info";
        private const string RegularChestTitle = "regular_chests/chest_naming";
        private const string ChestOpenInfoTag = "battle_chests/open_info";
        private const string BattleChestOpenInfoTag = "battle_chests/chest_naming";
        private const string ChestTypePattern = "{0}_{1}";
        private const int ChestOpenedCount = 1;
        private const string InternLeagueKey = "INTERN";
        private const int LastInternDivision = 3;

        /// <summary>
        /// Description uses the battle open-info text formatted with a count of 1. The chest key
        /// joins league and division, so league "X" with division 2 becomes "X_2".
        /// </summary>
        public static ChestRewardDetailsPopup CreateBattleChestReward(BattleChestRewardMessage chest, Action onClose)
        {
            var popup = Create(BattleChestOpenInfoTag, chest.LeagueType,
                Localization.LocalizeFormat(ChestOpenInfoTag, ChestOpenedCount), chest.AcquiredRewards);
            popup.SetVideoAdReward(chest.VideoAdRewards);
            popup._onClose = onClose;
            popup._chestType = string.Format(ChestTypePattern, chest.LeagueType, chest.LeagueDivision);

            return popup;
        }

        /// <summary>
        /// The restriction text is shown for every league except INTERN and names the league's
        /// division 0.
        /// </summary>
        public static ChestRewardDetailsPopup CreateBattleChestDetails(string league, Collection<ContentItemInfo> rewards)
        {
            var description = ShowBattleChestDetailsDescription(league)
                ? Localization.LocalizeFormat(ChestRestrictInfoTag, LeagueLocUtils.GetDivisionLocalizationString(league, 0))
                : string.Empty;

            return Create(BattleChestOpenInfoTag, league, description, rewards);
        }
        
        /// <summary>
        /// The chestType argument is the title tag here, and division is always 0.
        /// </summary>
        private static ChestRewardDetailsPopup Create(string chestType, string league, string description,
            Collection<ContentItemInfo> rewards)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<ChestRewardDetailsPopup>();
            popup._desc.text = description;
            popup._chestDescriptionWidget.SetText(chestType, league, 0);
            popup.FillGrid(rewards);

            return popup;
        }

        /// <summary>
        /// Uses the regular-chest title with the chest type and division. It leaves the description
        /// text as the prefab has it, so the public callers fill it in.
        /// </summary>
        private static ChestRewardDetailsPopup Create(string chestType, int division, Collection<ContentItemInfo> rewards)
        {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<ChestRewardDetailsPopup>();
            popup._chestDescriptionWidget.SetText(RegularChestTitle, chestType, division);
            popup.FillGrid(rewards);

            return popup;
        }
        
        /// <summary>
        /// The restriction text is uppercased and hidden only for the INTERN chest at division 3.
        /// </summary>
        public static ChestRewardDetailsPopup CreateChestDetails(string chestType, int division,
            Collection<ContentItemInfo> rewards)
        {
            var popup = Create(chestType, division, rewards);
            popup._desc.text = ShowRegularChestDetailsDescription(chestType, division)
                ? Localization.LocalizeFormat(ChestRestrictInfoTag,
                    LeagueLocUtils.GetDivisionLocalizationString(chestType, division)).ToUpper() : string.Empty;

            return popup;
        }

        /// <summary>
        /// Description states how many chests are being opened, for example 5, uppercased.
        /// </summary>
        public static ChestRewardDetailsPopup CreateOpenAll(string chestType, int division, int chestCount,
            Collection<ContentItemInfo> rewards)
        {
            var popup = Create(chestType, division, rewards);
            popup._desc.text = Localization.LocalizeFormat(RegularChestOpenInfoTag, chestCount).ToUpper();

            return popup;
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Close and OK only trigger the "Close" animator state. The actual Close happens when
            // _chestInfoHiddenEvent is dispatched at the end of that sequence.
            _closeButton.onClick.MapListener(CloseWithAnimation).DisposeWith(this);
            _okButton.onClick.MapListener(CloseWithAnimation).DisposeWith(this);
            _videoAdButton.onClick.MapListener(() =>
            {
                OnVideoAdClick.Dispatch(_chestType);
            }).DisposeWith(this);
            _chestInfoHiddenEvent.Dispatched += Close;
        }

        protected override void OnRemove()
        {
            // Unsubscribed before base removal to match the subscription in OnRegister.
            _chestInfoHiddenEvent.Dispatched -= Close;

            base.OnRemove();
        }

        public override void Close()
        {
            _onClose.SafeInvoke();

            base.Close();
        }

        /// <summary>
        /// The check icon follows the result. The ad button is hidden only on success, so after a
        /// failure it stays available to try again.
        /// </summary>
        public void OnUpgradeRewardResult(bool result)
        {
            _yesIcon.gameObject.SetActive(result);
            if (result)
            {
                _videoAdButton.gameObject.SetActive(false);
            }
        }

        private void CloseWithAnimation()
        {
            _animator.SetTrigger(CloseHash);
        }

        /// <summary>
        /// The ad offer needs both the ad state service to allow this placement and a non-null
        /// reward list. The ad widget and the OK button are shown in exclusion, so while the offer
        /// is up the popup can only be closed with the close button.
        /// </summary>
        private void SetVideoAdReward(Collection<ContentItemInfo> videoAdRewards)
        {
            var videoAdVisible =
                MenuContext.VideoAdStateService.IsVisible(VideoAdInGame.BattleChestIncreaseReward) && videoAdRewards != null;

            _videoAdRewardsWidget.gameObject.SetActive(videoAdVisible);
            _okButton.gameObject.SetActive(!videoAdVisible);

            // With a visible offer but an empty list, the widget is shown without rewards being
            // set.
            if (videoAdVisible && videoAdRewards.Count > 0)
            {
                _videoAdRewardsWidget.SetReward(videoAdRewards);
            }
        }
        
        /// <summary>
        /// Each reward gets its own list element parented under the grid. An instance without a
        /// FestivalHistoryElement is destroyed and its item is skipped.
        /// </summary>
        private void FillGrid(Collection<ContentItemInfo> items)
        {
            foreach (var item in items)
            {
                var instance = UIUtils.InstantinateElement(ListElementPrefabPath);
                
                var element = instance.GetComponent<GameUI.FestivalHistoryElement>();
                if (element == null)
                {
                    Destroy(instance);
                    continue;
                }
                element.transform.SetParent(_grid);

                element.Setup(item);
            }
        }
        private static bool ShowRegularChestDetailsDescription(string league, int division)
        {
            // False only for league INTERN at division 3. For example, INTERN/2 or any other
            // league at 3 still shows the text.
            return league != InternLeagueKey || division != LastInternDivision;
        }

        private static bool ShowBattleChestDetailsDescription(string league)
        {
            return league != InternLeagueKey;
        }
    }
}
