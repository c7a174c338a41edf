namespace BattleMechs.Client.Api.V1.Matchmaking2
{
	/// <summary>
	/// Game mode of a match; the code names several modes under more than one spelling.
	/// </summary>
	public enum GameMode
	{
		Dm,
		DM,
		DEATHMATCH,
		TDM,
		TeamDeathmatch,
		FFA,
		FreeForAll,
		FREE_FOR_ALL,
		KOTH,
		KingOfTheHill,
		KING_OF_THE_HILL,
		KeepOnHill,
		KillOrHold,
		KING_OF_THE_ARENA,
		BR,
		BattleRoyale,
		Elimination,
		EXTERMINATION,
		CaptureTheBeacon,
		CUP,
		Pool1x8,
	}
}
