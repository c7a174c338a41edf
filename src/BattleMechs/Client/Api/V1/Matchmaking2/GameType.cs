namespace BattleMechs.Client.Api.V1.Matchmaking2
{
	/// <summary>
	/// Kind of game a room runs; the code names several kinds under more than one spelling.
	/// </summary>
	public enum GameType
	{
		Regular,
		Quick,
		PVP,
		DEFAULT,
		BOT_GAME,
		BOTS,
		Practice,
		Skirmish,
		SKIRMISH = Skirmish, // the skirmish as the modes' params name it; the menu reads it as Skirmish
		Squad,
		Duel,
		BM_GT_CUSTOM,
	}
}
