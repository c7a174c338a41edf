namespace Game.Match
{
	/// <summary>
	/// A match that plays on capture zones; the level's zone set hands it its zones when it starts.
	/// </summary>
	public interface ICaptureZonesDependent
	{
		CaptureZone[] captureZones { get; set; }
	}
}
