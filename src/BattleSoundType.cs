/// <summary>
/// The battle UI sounds; the sound provider holds a clip for each.
/// </summary>
public enum BattleSoundType
{
	None = 0,
	Countdown,
	CountdownStart,
	SpawnClick,
	AbilityIsReady,
	BeaconNeutral,
	BeaconCapturedMine,
	BeaconCapturedEnemy,
	MatchFinishVictory,
	MatchFinishDefeat,
	MatchFinishDraw,
	MatchFinishFirst,
	MatchFinishSecond,
	MatchFinishThird,
	MatchFinishLooser
}
