/// <summary>
/// Adds one to the progress for each zone the player captures, whatever its id, and stores it
/// without reporting.
/// </summary>
public class PlayerKOHZonesCaptureAchievement : BaseGameAchievement
{
	public PlayerKOHZonesCaptureAchievement(string achievementId, int targetCount) : base(achievementId, targetCount)
	{
	}

	public override void PlayerCaptureKOHZone(int zoneId)
	{	
		Add(1);
	}
}
