// Stand-in for Microsoft.WindowsCE.Forms.BalloonChangedEventArgs and its handler: a notification
// balloon was shown or hidden.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public delegate void BalloonChangedEventHandler(object sender, BalloonChangedEventArgs balevent);

	public class BalloonChangedEventArgs : EventArgs
	{
		private bool fVisible;

		public BalloonChangedEventArgs(bool visible)
		{
			fVisible = visible;
		}

		public bool Visible
		{
			get { return fVisible; }
		}
	}
}
