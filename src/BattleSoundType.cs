/// <summary>
/// The battle UI sounds that a PlaySoundMailMessage asks for; BattleUISoundProvider maps each to its clip.
/// </summary>
public enum BattleSoundType
{
    AbilityIsReady,
    BeaconCapturedEnemy,
    BeaconCapturedMine,
    BeaconNeutral,
    Countdown,
    CountdownStart,
    MatchFinishVictory,
    MatchFinishDefeat,
    MatchFinishDraw,
    MatchFinishFirst,
    MatchFinishSecond,
    MatchFinishThird,
    MatchFinishLooser,
    SpawnClick
}
