/// <summary>
/// Unlocks once the chosen side has captured at least the target number of distinct zones. Zones
/// are tracked as bits of an int that is kept in memory and never saved. Only bits 0–7 are counted,
/// so zones 1 and 3 give 0b1010, a count of 2.
/// </summary>
public class UniqTeamKOHZoneCaptureAchievement : BaseGameAchievement 
{
	public UniqTeamKOHZoneCaptureAchievement(string achievementId, int targetCount, bool capturedByFriends) : base(achievementId, targetCount)
	{
		_capturedByFriends = capturedByFriends;
	}

	public override void TeamCapturedKOHZone(int zoneId, bool isOwnersAreFriends)
	{
		if (_capturedByFriends == isOwnersAreFriends)
		{
			_captureBits |= (1 << zoneId);
			
			int capturedZonesCount = 0;
			for ( int i = 0; i < 8; i++ ) 
			{
				capturedZonesCount += (_captureBits >> i) & 1;
			}
			if (capturedZonesCount >= targetValue)
				Unlock();
		}
	}

	private int _captureBits = 0;
	private bool _capturedByFriends = true;
}
