/*
 * Converts a DateTime to Unix seconds.
 */
using System;

namespace ZENRIVAN.Common.Extensions
{
	public static class DateTimeExtensions
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Whole seconds since 1970-01-01 UTC.</summary>
		public static long GetUnixTimeStamp(this DateTime time)
		{
			// ToUniversalTime treats an Unspecified kind as local. The cast truncates, so 1.9 s
			// past the epoch gives 1.
			return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}
	}
}
