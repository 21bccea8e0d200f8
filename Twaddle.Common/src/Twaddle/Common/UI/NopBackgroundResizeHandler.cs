/*
 * Supplies a background resize handler that ignores its sender and size and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace Twaddle.Common.UI
{
    public class NopBackgroundResizeHandler
    {
        public void BackgroundResizeHandler(IStatusListControl sender, Size size)
        {
        }
    }
}
