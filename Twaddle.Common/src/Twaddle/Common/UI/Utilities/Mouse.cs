/*
 * Simulates left-button presses and releases at a point through mouse_event in coredll.dll, and
 * asks the aygshell shell whether a press at a point is a context-menu gesture. Down and up are
 * separate calls, so a click needs MouseDown followed by MouseUp; the Absolute flag is added only
 * when requested.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Twaddle.Common.UI.Utilities
{
    internal static class Mouse
    {
        public static void MouseDown(Point point)
        {
            Mouse.MouseDown(point, false);
        }

        public static void MouseDown(Point point, bool absolute)
        {
            MouseFlags flags = MouseFlags.LeftDown;
            if (absolute)
            {
                flags = flags | MouseFlags.Absolute;
            }
            Mouse.mouse_event(flags, point.X, point.Y, 0, UIntPtr.Zero);
        }

        public static void MouseUp(Point point)
        {
            Mouse.MouseUp(point, false);
        }

        public static void MouseUp(Point point, bool absolute)
        {
            MouseFlags flags = MouseFlags.LeftUp;
            if (absolute)
            {
                flags = flags | MouseFlags.Absolute;
            }
            Mouse.mouse_event(flags, point.X, point.Y, 0, UIntPtr.Zero);
        }

        public static bool RecognizeGesture(
            IntPtr hwnd,
            Point point)
        {
            SHRGINFO info = new SHRGINFO();
            // cbSize is set to the marshalled size of the structure, as the native call expects.
            info.cbSize = Marshal.SizeOf(info);
            info.ptDown = point;
            // SHRG_RETURNCMD makes the call return the recognised gesture instead of notifying the
            // window, so it can be tested below.
            info.dwFlags = Mouse.SHRG_RETURNCMD;
            info.hwndClient = hwnd;

            int result = Mouse.SHRecognizeGesture(ref info);
            // Any result other than the context-menu value, including no gesture, gives false.
            return result == Mouse.GN_CONTEXTMENU;
        }

        [DllImport("coredll.dll", EntryPoint = "mouse_event", SetLastError = true)]
        private extern static void mouse_event(MouseFlags dwFlags,
            int dx, int dy, int dwData, UIntPtr dwExtraInfo);

        [DllImport("aygshell.dll", EntryPoint = "SHRecognizeGesture")]
        private static extern int SHRecognizeGesture(
            ref SHRGINFO info);

        private const int SHRG_RETURNCMD = 0x00000001;
        private const int GN_CONTEXTMENU = 1000;

        private enum MouseFlags
        {
            LeftDown = 0x2,
            LeftUp = 0x4,
            Absolute = 0x8000,
        }

        /// <summary>
        /// Fields stay in the native order, since the struct is marshalled sequentially.
        /// </summary>
        private struct SHRGINFO
        {
            public int cbSize;
            public IntPtr hwndClient;
            public Point ptDown;
            public int dwFlags;
        }
    }
}
