/*
 * Carries a player's free-for-all score and place to mail inbox listeners.
 */
namespace Game.Match {
	public class FreeForAllScoreChangeMessage : MatchMessage {
		public int Score {get; private set;}
		public int Place {get; private set;}

		public FreeForAllScoreChangeMessage(int score, int place) {
			Score = score;
			Place = place;
		}
	}
}
