/*
 * Popup that shows a league or division with its currency rewards and, when chests are enabled,
 * chest info. Three static factories build a LeagueInfoPopupSettings from a DivisionInfo, from a
 * league result message or from an end-of-season transaction. Create then instantiates the prefab
 * and stores those settings. Start sets the LinkNode root so that the path-based properties can
 * find their children. OnShow fills the title, league widget, reward list and chest section from
 * the settings, and Close runs the settings' OnHide callback before the base close.
 */
using System;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using MVCS.View.Chest.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Utils.Extensions;
using static Scripts.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Scripts.Utils.Extensions;

namespace GameUI
{
    public class LeagueInfoPopup : Window
    {
        #region fileds
        /// <summary>
        /// Child lookup by "#" paths; it only resolves after SetRoot runs in Start, and each
        /// property below calls it on every read.
        /// </summary>
        protected LinkNode _ = new LinkNode();

        private LeagueInfoPopupSettings _settings;
        #endregion

        #region properties
        private LeagueDescriptionWidget LeagueDescriptionWidget
        {
            get { return _.GetComponent<LeagueDescriptionWidget>("#leagueWidget"); }
        }

        private LeagueInfoPopupChestWidget ChestRewardsContainer
        {
            get { return _.GetComponent<LeagueInfoPopupChestWidget>("#chestRewardContainer"); }
        }

        private Text ChestAvailabilityText
        {
            get { return _.GetComponent<Text>("#chestAvailabilityText"); }
        }

        private Text Title
        {
            get { return _.GetComponent<Text>("#title"); }
        }

        private Text RewardsHeader
        {
            get { return _.GetComponent<Text>("#rewards#rewardsHeader"); }
        }

        private RewardsDataGroup Rewards
        {
            get { return _.RequireLinks<RewardsDataGroup>("#rewards#rewardDataGroup"); }
        }

        private Transform LeagueRewardsContainer
        {
            get { return _.GetComponent<Transform>("#rewards"); }
        }
        #endregion

        #region methods
        public static LeagueInfoPopup CreateLeagueDetails(DivisionInfo data)
        {
            // Builds a preview with an empty title, ShowDivision false and no OnHide, so closing
            // registers nothing.
            return Create(new LeagueInfoPopupSettings
            {
                Title = string.Empty,
                RewardText = Game.Localization.Localization.GetText("league/test_reward_next_squadron"),
                ChestAvailabilityText = Game.Localization.Localization.GetText("regular_chests/availability_text"),
                LeagueData = new DivisionInfo
                {
                    League = data.League, 
                    Number = Mathf.Min(1, data.Number), 
                    RewardHard = data.RewardHard, 
                    RewardSoft = data.RewardSoft, 
                    RewardWp = data.RewardWp
                },
                ShowDivision = false
            });
        }

        public static LeagueInfoPopup CreateLeagueResult(BattleMechs.Client.Message.Battle.LeagueResultMessage leagueResultMessage)
        {
            var settings = new LeagueInfoPopupSettings
            {
                Title = Game.Localization.Localization.GetText("league/popup_header"),
                RewardText = Game.Localization.Localization.GetText("league/popup_reward", false),
                ChestAvailabilityText = Game.Localization.Localization.GetText("regular_chests/now_available_text"),
                ShowDivision = true,
            };

            // With a null message no LeagueData or OnHide is assigned here, so OnShow only sets
            // the title and hides the rewards block.
            if (leagueResultMessage != null)
            {
                settings.LeagueData = new DivisionInfo
                {
                    League = leagueResultMessage.Transition.To.Division.League, 
                    Number = leagueResultMessage.Transition.To.Division.Number, 
                    RewardHard = leagueResultMessage.RewardHard, 
                    RewardSoft = leagueResultMessage.RewardSoft, 
                    RewardWp = leagueResultMessage.RewardWp
                };

                // The closure captures the message and runs on Close, registering the reward for
                // the division the player moved to.
                settings.OnHide = () => {
                    Game.Core.MenuContext.LeagueManager.RegisterRewardForDivisionChange(leagueResultMessage.Transition.To.Division);
                };
            }

            return Create(settings);
        }

        public static LeagueInfoPopup CreateEndSeasonTransaction(EndSeasonTransaction endSeasonTransaction)
        {
            var settings = new LeagueInfoPopupSettings
            {
                Title = Game.Localization.Localization.GetText("league/popup_header_season"),
                RewardText = Game.Localization.Localization.GetText("league/popup_reward", false),
                ChestAvailabilityText = Game.Localization.Localization.GetText("regular_chests/now_available_text"),
                ShowDivision = true,
            };

            // Transaction is checked because the reward amounts come from it;
            // PreviousSeasonDivision is read without a check.
            if (endSeasonTransaction != null && endSeasonTransaction.Transaction != null)
            {
                settings.LeagueData = new DivisionInfo
                {
                    League = endSeasonTransaction.PreviousSeasonDivision.League, 
                    Number = endSeasonTransaction.PreviousSeasonDivision.Number, 
                    RewardHard = endSeasonTransaction.Transaction.RewardHard, 
                    RewardSoft = endSeasonTransaction.Transaction.RewardSoft,
                    RewardWp   = endSeasonTransaction.Transaction.RewardWp
                };

                settings.OnHide = () => {
                    Game.Core.MenuContext.LeagueManager.RegisterSeasonReward();
                };
            }

            return Create(settings);
        }

        public static LeagueInfoPopup Create(LeagueInfoPopupSettings settings)
        {
            // _settings is stored right after instantiation; OnShow and Close read it, so it must
            // be in place before they run.
            LeagueInfoPopup popup = UIUtils.InstantinateElement("UI/Popups/LeagueInfoPopup").GetComponent<LeagueInfoPopup>();
            popup._settings = settings;
            return popup;
        }

        public override void Start()
        {
            base.Start();
            // SetRoot must run before OnShow uses any of the path-based properties.
            SetRoot();
        }

        public override void OnShow()
        {
            base.OnShow();
            Title.text = _settings.Title;
            // Without league data the popup keeps only the title and hides the reward container,
            // skipping the widget and chest section.
            if (_settings.LeagueData == null)
            {
                ShowLeagueRewards(null);
                return;
            }
            // The third argument is the division number only when ShowDivision is set, otherwise
            // 0; the preview factory always passes 0.
            LeagueDescriptionWidget.SetLeague(_settings.LeagueData.League, _settings.LeagueData.Number, _settings.ShowDivision ? _settings.LeagueData.Number : 0);
                
            RewardsHeader.text = _settings.RewardText;
            // The converter turns the hard, soft and WP amounts into display items; an empty
            // result hides the rewards block.
            ShowLeagueRewards(DivisionInfoToContentItemCollectionConverter.Convert(_settings.LeagueData));
            
            // The chest text and widget are filled only if regular or battle chests are enabled;
            // otherwise they stay as they are in the prefab.
            if (Game.Core.MenuContext.ChestService.RegularChestsEnabled || Game.Core.MenuContext.BattleChestService.BattleChestsEnabled)
            {
	            ChestAvailabilityText.text = _settings.ChestAvailabilityText;
	            ChestRewardsContainer.Init(_settings.LeagueData.League, _settings.LeagueData.Number, _settings.ShowDivision);
            }
        }

        public override void Close()
        {
	        // OnHide runs before base.Close, so the league manager registers the reward as part of
	        // closing.
	        Extensions.SafeInvoke(_settings.OnHide);
            base.Close();
        }

        private void ShowLeagueRewards(Collection<ContentItemInfo> rewards)
        {
            // A null or empty collection hides the rewards container without touching the data
            // group.
            bool showRewards = rewards != null && rewards.Count > 0;
            if (showRewards)
            {
                Rewards.SetData(rewards);
            }

            LeagueRewardsContainer.TrySetActive(showRewards);
        }

        private void SetRoot()
        {
            // The guard sets the root only once, even if Start runs again.
            if (_.Root == null)
            {
                _.SetRoot(gameObject.transform);
            }
        }
        #endregion
    }
}
