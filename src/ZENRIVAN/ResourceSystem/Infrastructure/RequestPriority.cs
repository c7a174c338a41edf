namespace ZENRIVAN.ResourceSystem.Infrastructure
{
	/// <summary>Order in which queued requests are started: higher first.</summary>
	public enum RequestPriority
	{
		Low,
		Normal,
		High,
		Critical
	}
}
