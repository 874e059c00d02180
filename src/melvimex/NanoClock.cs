using System.Diagnostics;

namespace melvimex
{
	/// <summary>
	/// A monotonic clock in nanoseconds.
	/// </summary>
	public static class NanoClock
	{
		public static long Now
		{
			get
			{
				long ticks = Stopwatch.GetTimestamp();
				return ticks / Stopwatch.Frequency * 1000000000L + ticks % Stopwatch.Frequency * 1000000000L / Stopwatch.Frequency;
			}
		}

		/// <summary>
		/// Nanoseconds to REFERENCE_TIME (100 ns units).
		/// </summary>
		public static long toREFERENCE_TIME(long nanoseconds)
		{
			return nanoseconds / 100;
		}
	}
}
