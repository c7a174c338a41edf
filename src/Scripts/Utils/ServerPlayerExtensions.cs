using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Server;

namespace Scripts.Utils {
    public static class ServerPlayerExtensions {
        /// <summary>
        /// Returns last activity score with respect to 'SevenDaysActivityScoresEnabled' server custom param
        /// </summary>
        public static int LastActivityScoreSmart(this ActivityScores activityScores) {
            // The server parameter chooses between the seven-day score and the current-week score.
            var data = Player.serverCustomParamsData;
            return data.SevenDaysActivityScoresEnabled ? activityScores.SevenDaysScores : activityScores.CurrentWeekScores;
        }
    }
}
