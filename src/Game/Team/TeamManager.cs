using Game.Utils;

namespace Game.Team
{
    /// <summary>
    /// Holds the two teams of a match as a ring (0 → 1 → 0) on the layers Team0 and Team1.
    /// </summary>
    public static class TeamManager
    {
        public const int TeamCount = 2;

        private static Team[] _teams;

        private static Team[] Teams
        {
            get
            {
                if (_teams == null)
                    CreateTeams();
                return _teams;
            }
        }

        private static void CreateTeams()
        {
            _teams = new Team[TeamCount];
            for (int i = 0; i < TeamCount; i++)
                _teams[i] = new Team(i, TeamLayerUtils.GetTeamLayer(i));
            for (int i = 0; i < TeamCount; i++)
                _teams[i].next = _teams[(i + 1) % TeamCount];
        }

        /// <summary>
        /// Empties the teams and drops their listeners; a new match starts with fresh teams.
        /// </summary>
        public static void ClearTeams()
        {
            if (_teams != null)
            {
                for (int i = 0; i < _teams.Length; i++)
                    _teams[i].Clear();
            }
            _teams = null;
        }

        public static Team GetTeamWithIndex(int index)
        {
            var teams = Teams;
            return index >= 0 && index < teams.Length ? teams[index] : null;
        }

        public static Team GetTeamWithLayer(int layer)
        {
            var teams = Teams;
            for (int i = 0; i < teams.Length; i++)
            {
                if (teams[i].layer == layer)
                    return teams[i];
            }
            return null;
        }
    }
}
