/*
 * Picks a redraw period for a displayed age based on how old a timestamp is.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Twaddle.Common.UI.Utilities
{
    public static class Time
    {
        /// <summary>
        /// The result is milliseconds between redraws; recalcAfter is the age in the band's own
        /// unit (seconds, minutes or hours) times 1.9, floored, or 1 once the age is a day or more.
        /// </summary>
        public static int RedrawInterval(DateTime time, out int recalcAfter)
        {
            TimeSpan elapsed = DateTime.Now.Subtract(time);
            int msec = 500;
            if (elapsed.TotalSeconds < 60)
            {
                msec = 500; //Update seconds frequently
                // A timestamp in the future has a negative age, lands in this band and gives a
                // negative recalcAfter.
                recalcAfter = (int)Math.Floor(elapsed.TotalSeconds * 1.9f);
            }
            else if (elapsed.TotalMinutes < 60)
            {
                //Update minute frequently
                msec = 30000;
                // For example, an age of 30.5 minutes gives msec 30000 and recalcAfter 57.
                recalcAfter = (int)Math.Floor(elapsed.TotalMinutes * 1.9f);
            }
            else if (elapsed.TotalHours < 24)
            {
                // Update hours frequently
                msec = 30 * 60 * 1000;
                recalcAfter = (int)Math.Floor(elapsed.TotalHours * 1.9f);
            }
            else
            {
                // Update days every twelve hours
                msec = 12 * 60 * 60 * 1000;
                recalcAfter = 1;
            }
            return msec;
        }
    }
}
