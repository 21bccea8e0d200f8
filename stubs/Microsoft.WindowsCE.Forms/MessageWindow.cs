// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow: the hidden window the shell sends
// notification messages to. No shell sends any here, so it has no window handle.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public class MessageWindow : IDisposable
	{
		public IntPtr Hwnd
		{
			get { return IntPtr.Zero; }
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		public void Dispose()
		{
		}
	}
}
