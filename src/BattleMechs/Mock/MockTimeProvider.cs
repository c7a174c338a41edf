/*
 * Current UTC time as milliseconds since the Unix epoch.
 */
using System;

namespace BattleMechs.Mock
{
	public static class MockTimeProvider
	{
		public static long Now
		{
			get { return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds; }
		}
	}
}
