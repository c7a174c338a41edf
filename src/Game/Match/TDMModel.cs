/*
 * Turns a two-entry score array indexed by team into allied and enemy scores, using the indices
 * set by SetTeamsIndexes.
 */
using UnityEngine;

namespace Game.Match
{
    public class TDMModel
    {
        private int _alliesIndex;
        private int _enemiesIndex;

        public TDMModel()
        {
            Score = new TDMScore
            {
                Allies = 0,
                Enemies = 0
            };
        }

        public TDMScore Score { get; set; }
        public int AllyTeamIndex {
            get { return _alliesIndex; }
        }

        public void SetData(int[] score)
        {
            if (score == null || score.Length != 2)
            {
                return;
            }
            // Before SetTeamsIndexes both indices are 0. With allies 1 and enemies 0, the array
            // [5, 8] gives Allies 8 and Enemies 5.
            Score.Allies = score[_alliesIndex];
            Score.Enemies = score[_enemiesIndex];
        }

        public void SetTeamsIndexes(int allyTeam, int enemyTeam)
        {
            _alliesIndex = allyTeam;
            _enemiesIndex = enemyTeam;
        }
    }
}
