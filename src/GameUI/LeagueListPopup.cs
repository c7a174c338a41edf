/*
 * Popup that lists every league as a stacked element. Create stores the leagues and asks the
 * league manager for the player's current league index from the scoreboard entry. OnShow
 * instantiates one element per league under _content and gives each element its league, its index,
 * a vertical offset and that current index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
    using BattleMechs.Client.Api.V1.Leagues;

    public class LeagueListPopup : Window
    {
        #region fields
        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private float _heightDifference;

        private List<DivisionInfo> _leagues;
        private int _currentLeagueIndex;

        private const string PrefabPath = "UI/ListElements/League/LeagueListElement";
        #endregion

        #region methods
        public static LeagueListPopup Create(List<DivisionInfo> leagues, ScoreboardEntry scoreboard)
        {
            LeagueListPopup popup =
                UIUtils.InstantinateElement("UI/Popups/LeagueListPopup").GetComponent<LeagueListPopup>();
            popup._leagues = leagues;
            popup._currentLeagueIndex = Game.Core.MenuContext.LeagueManager.GetCurrentLeagueIndex(scoreboard);
            
            return popup;
        }

        public override void OnShow()
        {
            base.OnShow();
            for (int i = 0; i < _leagues.Count; i++)
            {
                GameObject leagueElement = UIUtils.InstantinateElement(PrefabPath);
                // An element whose prefab fails to load is skipped, and the loop goes on with the
                // next league.
                if (leagueElement != null)
                {
	                RectTransform rt = leagueElement.GetComponent<RectTransform>();
                    // SetParent with false keeps the prefab's local layout values rather than its
                    // world position.
                    rt.SetParent(_content, false);
                    LeagueListElement ui = leagueElement.GetComponent<LeagueListElement>();
                    
                    if (ui != null)
                    {
                        // Offset is _heightDifference / (Count - 1) * i: with 5 leagues and 100,
                        // the step is 25, giving 0, 25, 50, 75 and 100.
                        ui.Setup(_leagues[i], i, (_heightDifference / (_leagues.Count - 1)) * i, _currentLeagueIndex);
                    }
                }
            }
        }

        #endregion
    }
}
