// Stand-in for Microsoft.WindowsMobile.Status.ChangeEventArgs and its handler: a watched state
// changed to NewValue.
using System;

namespace Microsoft.WindowsMobile.Status
{
	public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

	public class ChangeEventArgs : EventArgs
	{
		private object fNewValue;

		internal ChangeEventArgs(object newValue)
		{
			fNewValue = newValue;
		}

		public object NewValue
		{
			get { return fNewValue; }
		}
	}
}
