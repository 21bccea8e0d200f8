// Stand-in for OpenNETCF.WindowsCE.Notification.Led: there is no LED here, so each request is
// written as one line to standard error.
using System;

namespace OpenNETCF.WindowsCE.Notification
{
	public class Led
	{
		public enum LedState
		{
			Off,
			On,
			Blink
		}

		public void SetLedStatus(int led, LedState newState)
		{
			Console.Error.WriteLine("Led: SetLedStatus({0}, {1})", led, newState);
		}
	}
}
