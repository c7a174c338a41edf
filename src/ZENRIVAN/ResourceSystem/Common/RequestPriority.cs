namespace ZENRIVAN.ResourceSystem.Common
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
