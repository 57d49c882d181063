using System;

namespace GALTARIA
{
	public class Utility
	{
		/// <summary>
		/// The camera reports times as time_t: seconds since 1970-01-01 UTC.
		/// </summary>
		public static DateTime DateTimeFromTime_t(uint time)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time);
		}
	}
}
