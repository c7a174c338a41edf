/*
 * A Service whose Begin and End hooks both do nothing.
 */
using Game.Core;

public class GoogleConversionTracking : Service
{
	public override void Begin()
	{
	}

	public override void End()
	{
	}
}
