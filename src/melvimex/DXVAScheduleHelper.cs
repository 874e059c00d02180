using System;
using System.Threading;

namespace melvimex
{
	/// <summary>
	/// Books the one DXVA decoder slot: available while not booked.
	/// </summary>
	public class DXVAScheduleHelper
	{
		private bool booked;

		public bool isAvailable()
		{
			return !booked;
		}

		public void book()
		{
			booked = true;
		}

		public void clear()
		{
			booked = false;
		}
	}

	/// <summary>
	/// Holds the helper's lock from construction to Dispose; a null helper holds nothing.
	/// </summary>
	public sealed class DXVAScheduleLock : IDisposable
	{
		private DXVAScheduleHelper helper;

		public DXVAScheduleLock(DXVAScheduleHelper helper)
		{
			if (helper != null)
			{
				Monitor.Enter(helper);
			}
			this.helper = helper;
		}

		public void Dispose()
		{
			if (helper != null)
			{
				Monitor.Exit(helper);
				helper = null;
			}
		}
	}
}
