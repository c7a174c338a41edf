/*
 * Switches the post-combat screen between its four modes. ActivateTab selects the tab control by
 * the enum's int value and then calls SetupContentsForMode. That method hides every content group
 * and shows the one for the mode, then notifies the scenario. Init must run first, because both
 * methods use the stored view and scenario.
 */
using UnityEngine;

namespace MVCS.View.PostCombat
{
    public class PostCombatTabsWidget
    {
        private PostCombatView _context;
        private PostCombatScenarioBase _scenario;

        public void Init(PostCombatView context, PostCombatScenarioBase scenario)
        {
            _context = context;
            _scenario = scenario;
        }

        public void ActivateTab(PostCombatMode mode)
        {
            _context.ModeTabController.SelectTab((int)mode);
            SetupContentsForMode(mode);
        }

        public void SetupContentsForMode(PostCombatMode mode)
        {
            // Hiding everything first leaves exactly one group visible. The hint, share, video and
            // go-to-battle controls stay hidden unless something else shows them again; a mode
            // outside the switch leaves all groups hidden.
            HideAllContents();

            switch (mode)
            {
                case PostCombatMode.Team:
                    _context.TeamInfoGroup.SetActive(true);
                    _scenario.OnTeamsTabActivated();
                    break;

                case PostCombatMode.Player:
                    _context.PersonalStatsPanel.gameObject.SetActive(true);
                    _scenario.OnPlayersTabActivated();
                    break;

                case PostCombatMode.Rewards:
                    _context.RewardsInfoGroup.SetActive(true);
                    _scenario.OnRewardsTabActivated();
                    break;

                case PostCombatMode.PlayersList:
                    _context.PlayersListGroup.SetActive(true);
                    _scenario.OnPlayersListTabActivated();
                    break;
            }
        }

        private void HideAllContents()
        {
            _context.TeamInfoGroup.SetActive(false);
            _context.PersonalStatsPanel.gameObject.SetActive(false);
            _context.RewardsInfoGroup.SetActive(false);
            _context.HintPanel.SetActive(false);
            _context.ShareButton.gameObject.SetActive(false);
            _context.BottomWidget.HideVideoButton();
            _context.GoToBattleButton.gameObject.SetActive(false);
            _context.PlayersListGroup.SetActive(false);
        }
    }
}
