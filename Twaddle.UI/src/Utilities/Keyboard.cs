using System.Runtime.InteropServices;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Synthesises key presses, which go to the window that has the focus.
	/// </summary>
	public static class Keyboard
	{
		private const int KEYEVENTF_KEYUP = 0x2;

		[DllImport("coredll.dll")]
		private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

		public static void KeyDown(int keyValue)
		{
			keybd_event((byte)keyValue, 0, 0, 0);
		}

		public static void KeyUp(int keyValue)
		{
			keybd_event((byte)keyValue, 0, KEYEVENTF_KEYUP, 0);
		}
	}
}
