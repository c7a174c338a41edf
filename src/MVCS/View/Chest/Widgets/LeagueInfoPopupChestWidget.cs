/*
 * Shows the regular and battle chest sections of a league info popup, each only when its chest
 * service reports those chests enabled. Clicking a section's details button opens a reward details
 * popup. Init must run before any click, because it stores the league, division and division flag
 * that both click handlers read. Start subscribes the handlers with DisposeWith tied to this
 * widget. Regular details come from the chest service's cached status, filtered by league and
 * division; battle details are requested by league alone.
 */
using BattleMechs.Client.Message.Chest;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Game.Core;
using Game.Localization;
using GameUI;
using MVCS.Services.Chests;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.Chest.Widgets
{
    public class LeagueInfoPopupChestWidget : Widget
    {
        [SerializeField]
        private LeagueIconCollection _colors;

        private string _league;
        private bool _showDivision;
        private int _division;

        private const string InternLeagueKey = "INTERN";
        private const string RecruitLeagueKey = "RECRUIT";

        #region components

        GameObject RegularChestContainer            { get { return @_.GetGameObject("#regularChest"); } }
        LeagueIcon ChestconRegular                  { get { return @_.GetComponent<LeagueIcon>("#regularChest#chestIcon"); } }
        UnityEngine.UI.Text ChestTypeRegular        { get { return @_.GetComponent<UnityEngine.UI.Text>("#regularChest#chestType"); } }
        ButtonLinks ChestDetailsRegular             { get { return @_.RequireLinks<ButtonLinks>("#regularChest#chestDetails"); } }

        GameObject BattleChestContainer             { get { return @_.GetGameObject("#battleChest"); } }
        LeagueIcon ChestconBattle                   { get { return @_.GetComponent<LeagueIcon>("#battleChest#chestIcon"); } }
        UnityEngine.UI.Text ChestTypeBattle         { get { return @_.GetComponent<UnityEngine.UI.Text>("#battleChest#chestType"); } }
        ButtonLinks ChestDetailsBattle              { get { return @_.RequireLinks<ButtonLinks>("#battleChest#chestDetails"); } }

        #endregion

        void Start()
        {
            ChestDetailsRegular.OnClick.MapListener(OpenRegularChestDetails).DisposeWith(this);
            ChestDetailsBattle.OnClick.MapListener(OpenBattleChestDetails).DisposeWith(this);
        }

        public void Init(string league, int division, bool showDivision)
        {
            SetRoot();

            _showDivision = showDivision;
            _division = division;
            var color = _colors.GetColor(league);

            // The whole widget is hidden when neither chest kind is enabled; otherwise each
            // section is toggled on its own.
            gameObject.SetActive(MenuContext.ChestService.RegularChestsEnabled || MenuContext.BattleChestService.BattleChestsEnabled);
            if (MenuContext.ChestService.RegularChestsEnabled)
            {
                RegularChestContainer.SetActive(true);
                ChestconRegular.SetDivision(league, division);
                ChestTypeRegular.TrySetText(Localization.GetFormattedText("regular_chests/chest_naming", false, string.Empty));
                ChestTypeRegular.color = color;
            }
            else
            {
                RegularChestContainer.SetActive(false);
            }

            if (MenuContext.BattleChestService.BattleChestsEnabled)
            {
                BattleChestContainer.SetActive(true);
                // The battle chest icon is set from the league only, unlike the regular icon,
                // which also takes the division.
                ChestconBattle.SetDivision(league);
                ChestTypeBattle.TrySetText(Localization.GetFormattedText("battle_chests/chest_naming", false, string.Empty));
                ChestTypeBattle.color = color;
            }
            else
            {
                BattleChestContainer.SetActive(false);
            }

            _league = league;

            // This runs after the icons and labels are set. The display keeps the recruit league,
            // while the stored lookup state becomes intern division 3 with the division shown, so
            // clicks then fetch intern division 3 rewards.
            if(_league == RecruitLeagueKey)
            {
                _division = 3;
                _showDivision = true;
                _league = InternLeagueKey;
            }
        }

        private void OpenRegularChestDetails()
        {
            // The result arrives asynchronously in Done, and the callback reads the fields only
            // when it runs, so a later Init changes what it looks up.
            MenuContext.ChestService.CachedStatus().Done(rewardMessage => {
                var chestComponents = rewardMessage.ChestRewardMessages.FindAll(r => r.LeagueType == _league);
                ChestRewardMessage chestReward = null;

                if (_showDivision)
                {
                    // Takes the first entry for the exact stored division, or none if the league
                    // has no such division.
                    chestReward = chestComponents.Find(d => d.LeagueDivision == _division);
                }
                else
                {
                    // Without a division, picks the lowest division present: divisions 3, 1, 2
                    // give 1. Because the test is <=, the last of several equal lowest entries
                    // wins.
                    var div = int.MaxValue;
                    foreach (var component in chestComponents)
                    {
                        if (component.LeagueDivision <= div)
                        {
                            div = component.LeagueDivision;
                            chestReward = component;
                        }
                    }
                }

                // With no matching entry, no popup opens.
                if (chestReward != null)
                {
                    ChestRewardSortingHelper.SortReward(chestReward.Contents);
                    ChestRewardDetailsPopup.CreateChestDetails(chestReward.LeagueType, chestReward.LeagueDivision, chestReward.Contents);
                }
            });
        }

        private void OpenBattleChestDetails()
        {
            // The stored division and flag play no part here, and a null reward opens nothing.
            MenuContext.BattleChestService.GetRewardForChestType(_league).Done(chestReward =>
            {
                if (chestReward != null)
                {
                    ChestRewardSortingHelper.SortReward(chestReward.Contents);
                    ChestRewardDetailsPopup.CreateBattleChestDetails(chestReward.LeagueType, chestReward.Contents);
                }
            });
        }
    }
}
