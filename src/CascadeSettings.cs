/// <summary>
/// One shadow cascade and how often it is rendered: every updatePeriod frames; zero or less
/// (the default -1) means every frame.
/// </summary>
public class CascadeSettings
{
	public CascadeSettings(int number, int updatePeriod)
	{
		Number = number;
		UpdatePeriod = updatePeriod;
		LastRenderedFrame = int.MinValue;
	}

	/// <summary>
	/// Zero-based cascade index.
	/// </summary>
	public int Number { get; private set; }

	public int UpdatePeriod { get; private set; }

	public int LastRenderedFrame { get; set; }

	public bool IsDue(int frame)
	{
		return UpdatePeriod <= 0 || LastRenderedFrame == int.MinValue || frame - LastRenderedFrame >= UpdatePeriod;
	}
}
