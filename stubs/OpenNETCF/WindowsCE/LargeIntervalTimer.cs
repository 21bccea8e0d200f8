// Stand-in for OpenNETCF.WindowsCE.LargeIntervalTimer: a timer that raises Tick on a pool thread
// every Interval (60 seconds unless set), or once when OneShot. There is no device to wake here.
using System;
using System.Threading;

namespace OpenNETCF.WindowsCE
{
	public class LargeIntervalTimer : IDisposable
	{
		private Timer fTimer;
		private TimeSpan fInterval = TimeSpan.FromSeconds(60);
		private bool fEnabled;
		private bool fOneShot;

		public event EventHandler Tick;

		public LargeIntervalTimer()
		{
			fTimer = new Timer(OnTimer);
		}

		public bool OneShot
		{
			get { return fOneShot; }
			set { fOneShot = value; }
		}

		/// <summary>
		/// Setting the interval of an enabled timer starts its count again.
		/// </summary>
		public TimeSpan Interval
		{
			get { return fInterval; }
			set
			{
				fInterval = value;
				Enabled = fEnabled;
			}
		}

		public bool Enabled
		{
			get { return fEnabled; }
			set
			{
				fEnabled = value;
				if (value)
				{
					// An interval that is already past fires at once.
					TimeSpan interval = fInterval > TimeSpan.Zero ? fInterval : TimeSpan.Zero;
					fTimer.Change(interval, fOneShot || interval == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : interval);
				}
				else
				{
					fTimer.Change(Timeout.Infinite, Timeout.Infinite);
				}
			}
		}

		private void OnTimer(object state)
		{
			if (fOneShot)
			{
				fEnabled = false;
			}

			EventHandler tick = Tick;
			if (tick != null)
			{
				tick(this, null);
			}
		}

		public void Dispose()
		{
			fTimer.Dispose();
		}
	}
}
