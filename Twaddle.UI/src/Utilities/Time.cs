/*
 * Chooses a redraw interval in milliseconds from a time's age: 500 under a minute, 30000 under an
 * hour, 1800000 under a day, and 43200000 otherwise.
 */
using System;

namespace Twaddle.UI.Utilities
{
	public static class Time
	{
		public static int RedrawInterval(DateTime time, out int recalcAfter)
		{
			TimeSpan offset = DateTime.Now.Subtract(time);
			int result = 500;
			if (offset.TotalSeconds < 60)
			{
				result = 500;
				// For example, an age of 10 seconds gives a recalcAfter of 19.
				recalcAfter = (int)Math.Floor(offset.TotalSeconds * 1.9f);
			}
			else if (offset.TotalMinutes < 60)
			{
				result = 30000;
				recalcAfter = (int)Math.Floor(offset.TotalMinutes * 1.9f);
			}
			else if (offset.TotalHours < 24)
			{
				result = 1800000;
				recalcAfter = (int)Math.Floor(offset.TotalHours * 1.9f);
			}
			else
			{
				result = 43200000;
				recalcAfter = 1;
			}
			return result;
		}
	}
}
