// Stand-in for Microsoft.WindowsCE.Forms.Message: a window message.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		/// <summary>
		/// These are public fields here, where the Compact Framework's Message exposes properties.
		/// </summary>
		public IntPtr HWnd;
		public int Msg;
		public IntPtr WParam;
		public IntPtr LParam;
		public IntPtr Result;

		public static Message Create(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			Message m = new Message();
			m.HWnd = hWnd;
			m.Msg = msg;
			m.WParam = wParam;
			m.LParam = lParam;
			return m;
		}
	}
}
