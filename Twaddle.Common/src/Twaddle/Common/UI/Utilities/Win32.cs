/*
 * Declares the Windows CE GDI entry points in coredll.dll, together with the few constants and the
 * RECT layout they need. Overloads of SelectObject and FillRect accept the BrushGDI, PenGDI and
 * FontGDI wrappers and pass on their handles through the wrappers' IntPtr conversions, so callers
 * can hand the wrappers straight in. The text calls bind the wide-character exports, so strings
 * are marshalled as UTF-16.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Twaddle.Common.UI.Utilities
{
    /// <summary>
    /// Native GDI calls behind the GDI, BrushGDI and PenGDI wrappers.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Matches the native rectangle layout: four ints in this order, with right and bottom as
        /// exclusive edges, so Width and Height are plain differences.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>
            /// Rectangle.Right and Bottom are already left plus width and top plus height, so a
            /// 10×20 rectangle at 5,5 gives right 15 and bottom 25.
            /// </summary>
            public RECT(Rectangle rect)
                : this(rect.Left, rect.Top, rect.Right, rect.Bottom)
            {
            }

            public int Width
            {
                get { return right - left; }
            }

            public int Height
            {
                get { return bottom - top; }
            }
        }

        [Flags]
        public enum DT
        {
            /// <summary>
            /// Passed to DrawText, this measures the text and extends the rect to fit it instead of
            /// drawing.
            /// </summary>
            CALCRECT = 0x00000400,
        }

        public enum StockObjects
        {
            /// <summary>
            /// GetStockObject index of a brush that paints nothing, for drawing shapes such as
            /// Rectangle or Polygon as outlines only.
            /// </summary>
            NullBrush = 5,
        }

        /// <summary>
        /// Sets whether text and pen gaps are filled with the background colour (OPAQUE) or leave
        /// what is beneath them (TRANSPARENT).
        /// </summary>
        public enum BkgMode
        {
            TRANSPARENT = 1,
            OPAQUE = 2,
        }

        public static IntPtr GetHwnd(System.Windows.Forms.Control control)
        {
            return control.Handle;
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("coredll.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("coredll.dll")]
        public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);

        [DllImport("coredll.dll")]
        public static extern bool DeleteObject(IntPtr hobject);

        [DllImport("coredll.dll")]
        public static extern int SetBkColor(IntPtr hdc, int color);

        [DllImport("coredll.dll")]
        public static extern int GetBkColor(IntPtr hdc);

        [DllImport("coredll.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hobject);

        public static IntPtr SelectObject(IntPtr hdc, BrushGDI brush)
        {
            // The cast uses the wrapper's explicit IntPtr conversion to get its GDI handle.
            return SelectObject(hdc, (IntPtr)brush);
        }

        public static IntPtr SelectObject(IntPtr hdc, PenGDI pen)
        {
            return SelectObject(hdc, (IntPtr)pen);
        }

        public static IntPtr SelectObject(IntPtr hdc, FontGDI font)
        {
            return SelectObject(hdc, (IntPtr)font);
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr CreatePen(int style, int width, int color);

        [DllImport("coredll.dll")]
        public static extern IntPtr CreateSolidBrush(int color);

        [DllImport("coredll.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)]
        public static extern int DrawText(IntPtr hdc, string text, int count, ref RECT rect, DT format);

        [DllImport("coredll.dll", EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode)]
        public static extern bool ExtTextOut(IntPtr hdc, int x, int y, uint options, IntPtr rect, string text, uint count, IntPtr dx);

        /// <summary>
        /// Kept private so that callers go through the BrushGDI overload.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "FillRect")]
        private static extern int FillRect(IntPtr hdc, ref RECT rect, IntPtr hbrush);

        public static int FillRect(IntPtr hdc, ref RECT rect, BrushGDI brush)
        {
            return FillRect(hdc, ref rect, (IntPtr)brush);
        }

        [DllImport("coredll.dll")]
        public static extern IntPtr GetStockObject(StockObjects type);

        /// <summary>
        /// Returns in fit how many characters fit within maxExtent, and in size the extent of the
        /// string. dx can receive the offset of each character.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "GetTextExtentExPointW", CharSet = CharSet.Unicode)]
        public static extern bool GetTextExtentExPoint(IntPtr hdc, string text, int count, int maxExtent, out int fit, int[] dx, ref Size size);

        [DllImport("coredll.dll")]
        public static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

        [DllImport("coredll.dll")]
        public static extern bool Polygon(IntPtr hdc, Point[] points, int count);

        [DllImport("coredll.dll")]
        public static extern bool Polyline(IntPtr hdc, Point[] points, int count);

        [DllImport("coredll.dll")]
        public static extern int SetTextColor(IntPtr hdc, int color);

        [DllImport("coredll.dll")]
        public static extern int SetBkMode(IntPtr hdc, BkgMode mode);
    }
}
