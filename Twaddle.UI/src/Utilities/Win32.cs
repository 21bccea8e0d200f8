/*
 * Declares coredll entry points for painting a window by hand. BeginPaint fills a PAINTSTRUCT with
 * the device context and the dirty rectangle, BitBlt copies pixels from one device context into
 * another, and EndPaint must then be given the same struct to end the paint.
 */
using System;
using System.Runtime.InteropServices;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// The GDI calls of coredll that the program's own controls paint with.
	/// </summary>
	public static class Win32
	{
		public enum ERop : uint
		{
			SRCCOPY = 0x00CC0020
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public int fErase;
			public int left;
			public int top;
			public int right;
			public int bottom;
			public int fRestore;
			public int fIncUpdate;
			/// <summary>
			/// The 32 reserved bytes keep the marshalled struct the same size as the native one.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		[DllImport("coredll.dll")]
		public static extern IntPtr BeginPaint(IntPtr hwnd, ref PAINTSTRUCT ps);

		[DllImport("coredll.dll")]
		public static extern bool EndPaint(IntPtr hwnd, ref PAINTSTRUCT ps);

		[DllImport("coredll.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, ERop rop);
	}
}
