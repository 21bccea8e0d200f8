/*
 * Wraps one Windows device context for drawing through Win32 calls. The context is either taken
 * from a window handle, in which case this object releases it, or borrowed from the caller through
 * FromHdc and never released. The Font, Pen and Brush setters select objects into the context and
 * record the context's original object on the first change. Release, reached through Dispose or
 * the finalizer, selects those originals back before it lets the context go. Colours are passed to
 * GDI as COLORREF values, and text is measured with GetTextExtentExPoint and drawn with
 * ExtTextOut.
 */
using System;
using System.Drawing;

namespace Twaddle.Common.UI.Utilities
{
    public class GDI : IDisposable
    {
        /// <summary>
        /// Used only by FromHdc, which sets every field through InitWithHdc.
        /// </summary>
        private GDI()
        {
        }

        public GDI(IntPtr hwnd)
        {
            Init(hwnd, Rectangle.Empty);
        }

        public GDI(IntPtr hwnd, Rectangle clipRect)
        {
            Init(hwnd, clipRect);
        }

        /// <summary>
        /// The control holds mouse capture only while its window handle is looked up, and capture
        /// is left cleared afterwards.
        /// </summary>
        public GDI(System.Windows.Forms.Control control)
        {
            control.Capture = true;

            IntPtr hwnd = Win32.GetHwnd(control);
            control.Capture = false;

            Init(hwnd, Rectangle.Empty);
        }

        /// <summary>
        /// The DC is marked as not owned, so Release restores the selected objects but does not
        /// release the DC, and m_hwnd stays zero.
        /// </summary>
        public static GDI FromHdc(IntPtr hdc)
        {
            GDI gdi = new GDI();
            gdi.InitWithHdc(hdc, Rectangle.Empty, false);
            return gdi;
        }

        private void Init(IntPtr hwnd, Rectangle clipRect)
        {
            m_hwnd = hwnd;

            // The DC comes from GetDC on the window and is owned, so Release hands it back with
            // ReleaseDC.
            InitWithHdc(Win32.GetDC(hwnd), clipRect, true);
        }

        private void InitWithHdc(IntPtr hdc, Rectangle clipRect, bool ownDc)
        {
            m_hdc = hdc;
            // Sets the background mode to transparent so that text is drawn without filling its
            // background.
            Transparent = true;
            m_ownDc = ownDc;

            // An empty rectangle means no clipping. Convert.ToInt16 throws OverflowException for a
            // coordinate outside -32768..32767.
            if (!clipRect.IsEmpty)
            {
                int left = Convert.ToInt16(clipRect.Left);
                int top = Convert.ToInt16(clipRect.Top);
                int right = Convert.ToInt16(clipRect.Right);
                int bottom = Convert.ToInt16(clipRect.Bottom);

                IntPtr region = Win32.CreateRectRgn(left, top, right, bottom);
                Win32.SelectClipRgn(m_hdc, region);
                // SelectClipRgn keeps its own copy of the region, so the temporary region can be
                // deleted right away.
                Win32.DeleteObject(region);
            }
        }

        ~GDI()
        {
            // Release checks m_hdc, so running it after Dispose does nothing.
            Release();
        }

        public IntPtr ClipRegion
        {
            // The region handle stays with the caller because GDI copies it. IntPtr.Zero removes
            // clipping.
            set { Win32.SelectClipRgn(m_hdc, value); }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        #endregion

        public Color BackColor
        {
            set { Win32.SetBkColor(m_hdc, ToGdiColor(value)); }
            get
            {
                // The DC holds a COLORREF, 0x00BBGGRR, as ToGdiColor makes it.
                int color = Win32.GetBkColor(m_hdc);
                // For example, 0x00336699 gives R 0x99, G 0x66 and B 0x33.
                return Color.FromArgb(color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
            }
        }

        public BrushGDI Brush
        {
            set
            {
                // Comparing with IntPtr.Zero depends on the conversion of BrushGDI to a handle. A
                // zero brush puts back the original brush if one was recorded.
                if (value == IntPtr.Zero)
                {
                    if (m_oldBrush != IntPtr.Zero)
                    {
                        Win32.SelectObject(m_hdc, m_oldBrush);
                    }

                    m_oldBrush = IntPtr.Zero;
                }
                else
                {
                    IntPtr oldObj = Win32.SelectObject(m_hdc, value);

                    // Only the first change records the DC's original brush; later changes replace
                    // the selection.
                    if (m_oldBrush == IntPtr.Zero)
                    {
                        m_oldBrush = oldObj;
                    }
                }

                m_brush = value;
            }

            get { return m_brush; }
        }

        /// <summary>
        /// Makes a solid pen of width 1. The caller owns it and must dispose it after selecting it
        /// out, as DrawLine does.
        /// </summary>
        public PenGDI CreatePen(Color c)
        {
            int color = (c.B << 16) + (c.G << 8) + c.R;

            return new PenGDI(Win32.CreatePen((int)PenMode.Solid, 1, color));
        }

        public PenGDI CreatePen(Color color, PenMode mode)
        {
            return new PenGDI(Win32.CreatePen((int)mode, 1, ToGdiColor(color)));
        }

        public static int ToGdiColor(Color color)
        {
            // Packs the colour as 0x00BBGGRR; R 0x11, G 0x22 and B 0x33 give 0x332211. Alpha is
            // dropped.
            return (color.B << 16) + (color.G << 8) + color.R;
        }

        public BrushGDI CreateSolidBrush(Color c)
        {
            int color = (c.B << 16) + (c.G << 8) + c.R;
            return new BrushGDI(Win32.CreateSolidBrush(color));
        }

        public bool DeleteObject(IntPtr obj)
        {
            return Win32.DeleteObject(obj);
        }

        public void DrawClipped(string text, int width, int x, int y)
        {
            int[] extents;
            int maxfit;

            // maxfit counts how many leading characters fit in width, and extents[k] holds the
            // width of the first k+1 characters.
            GetTextExtent(text, width, out extents, out maxfit);

            if (maxfit == text.Length)
            {
                ExtTextOut(x, y, text);
                return;
            }

            // Room is kept for the ellipsis. The loop then searches back from maxfit for the
            // longest prefix that fits: with width 100 and "..." at 12, textWidth is 88; if
            // extents[7..9] are 84, 90 and 97, then i becomes 8 and the ellipsis is drawn at x+84.
            int textWidth = width - GetTextExtent("...").Width;
            int ellipsisOffset = textWidth;
            int i = maxfit;

            // If no prefix fits, i ends at 0, an empty prefix is drawn, and the ellipsis is drawn
            // at x+textWidth.
            for (; i > 0; i--)
            {
                if (extents[i - 1] <= textWidth)
                {
                    ellipsisOffset = extents[i - 1];
                    break;
                }
            }

            ExtTextOut(x, y, text.Substring(0, i));
            ExtTextOut(x + ellipsisOffset, y, "...");
        }

        public int DrawText(string text, Win32.RECT rect, Win32.DT format)
        {
            // Null text draws nothing and returns 0. The rect is a copy, so the caller does not
            // see any changes DrawText makes to it.
            if (text != null)
            {
                return Win32.DrawText(m_hdc, text, text.Length, ref rect, format);
            }
            else
            {
                return 0;
            }
        }

        public bool ExtTextOut(int x, int y, string text)
        {
            // Convert.ToUInt16 throws OverflowException for text longer than 65535 characters.
            return Win32.ExtTextOut(m_hdc, x, y, 0, IntPtr.Zero, text, Convert.ToUInt16(text.Length), IntPtr.Zero);
        }

        public bool ExtTextOut(int x, int y, int width, string text)
        {
            Size size = GetTextExtent(text);
            // Centres the text in width: text 40 wide in a width of 100 starts at x+30. Text wider
            // than width starts left of x.
            return ExtTextOut(x + (width - size.Width) / 2, y, text);
        }

        public int FillRect(Win32.RECT rect, BrushGDI hbrush)
        {
            return Win32.FillRect(m_hdc, ref rect, hbrush);
        }

        public int FillRect(int x, int y, int w, int h, BrushGDI hbrush)
        {
            Win32.RECT rect = new Win32.RECT(x, y, w, h);
            return Win32.FillRect(m_hdc, ref rect, hbrush);
        }

        public int FillRect(Rectangle rect, BrushGDI hbrush)
        {
            return FillRect(new Win32.RECT(rect), hbrush);
        }

        public int FillRect(Rectangle rect, Color color)
        {
            // The temporary brush is disposed as soon as the fill returns.
            using (BrushGDI brush = CreateSolidBrush(color))
            {
                return FillRect(rect, brush);
            }
        }

        public void FrameRect(Rectangle rect)
        {
            BrushGDI brush = Brush;
            // Selecting the null stock brush makes Rectangle draw only the outline with the
            // current pen. Restoring through the Brush setter afterwards keeps the original-brush
            // record intact.
            Brush = GetStockBrush(Win32.StockObjects.NullBrush);
            DrawRectangle(rect);
            Brush = brush;
        }

        public FontGDI Font
        {
            set
            {
                // An empty font restores the original font only when a font was selected before;
                // the next font then records the original again.
                if (value.IsEmpty)
                {
                    if (m_fontChanged)
                    {
                        Win32.SelectObject(m_hdc, m_oldFont);
                        m_oldFont = IntPtr.Zero;
                        m_font = FontGDI.Empty;
                        m_fontChanged = false;
                    }

                    return;
                }

                IntPtr oldObj = Win32.SelectObject(m_hdc, value);

                // Only the first font change records the original; later changes replace the
                // selection.
                if (!m_fontChanged)
                {
                    m_oldFont = oldObj;
                    m_fontChanged = true;
                }

                m_font = value;
            }

            get { return m_font; }
        }

        public BrushGDI GetStockBrush(Win32.StockObjects type)
        {
            // Stock objects belong to the system, so the brush is flagged in the same not-owned
            // way as the one SelectObject hands back.
            return new BrushGDI(Win32.GetStockObject(type), true);
        }

        public Size GetTextExtent(string text)
        {
            // Null or empty text measures as Size.Empty without a GDI call.
            if (text == null || text.Length == 0)
            {
                return Size.Empty;
            }

            Size size = Size.Empty;
            int maxAvailable;

            // Only the total size is wanted here, so no per-character extents are requested.
            Win32.GetTextExtentExPoint(m_hdc, text, text.Length, 10000, out maxAvailable, null, ref size);
            return size;
        }

        public Size GetTextExtent(string text, int width, out int[] extents, out int maxFit)
        {
            Size size = Size.Empty;

            // One slot per character lets the call fill the running width up to maxFit.
            extents = new int[text.Length];

            Win32.GetTextExtentExPoint(m_hdc, text, text.Length, width, out maxFit, extents, ref size);
            return size;
        }

        public Size GetDrawTextSize(string text, int width, Win32.DT format)
        {
            Win32.RECT rect = new Win32.RECT(0, 0, width, 1);
            // CALCRECT makes DrawText measure without drawing. It grows the height from 1 and
            // wraps at the given width when the format asks for wrapping.
            Win32.DrawText(m_hdc, text, text.Length, ref rect, format | Win32.DT.CALCRECT);
            return new Size(rect.Width, rect.Height);
        }

        public bool DrawLine(int x1, int y1, int x2, int y2)
        {
            Point[] points = new Point[2];

            points[0] = new Point(x1, y1);
            points[1] = new Point(x2, y2);

            return Polyline(points);
        }

        public void DrawLine(int x1, int y1, int x2, int y2, Color color)
        {
            // The previous pen is selected back before the new pen is disposed, because GDI should
            // not delete a pen that is still selected into a DC.
            PenGDI pen = CreatePen(color);
            PenGDI oldPen = SelectObject(pen);
            DrawLine(x1, y1, x2, y2);
            SelectObject(oldPen);
            pen.Dispose();
        }

        public void DrawRectangle(Rectangle rect)
        {
            // The outline uses the current pen and the interior the current brush. Right and
            // Bottom are the exclusive edges.
            Win32.Rectangle(m_hdc, rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        public PenGDI Pen
        {
            set
            {
                // An empty pen restores the original pen if one was recorded and clears m_pen.
                // Only the first change records the original pen.
                if (value.IsEmpty())
                {
                    if (m_oldPen != IntPtr.Zero)
                    {
                        Win32.SelectObject(m_hdc, m_oldPen);
                    }

                    m_oldPen = IntPtr.Zero;
                    m_pen = null;
                    return;
                }

                IntPtr oldObj = Win32.SelectObject(m_hdc, value);

                if (m_oldPen == IntPtr.Zero)
                {
                    m_oldPen = oldObj;
                }

                m_pen = value;
            }
        }

        public bool Polygon(Point[] points)
        {
            // Convert.ToInt16 throws OverflowException for more than 32767 points; the same holds
            // for Polyline.
            return Win32.Polygon(m_hdc, points, Convert.ToInt16(points.Length));
        }

        public bool Polyline(Point[] points)
        {
            return Win32.Polyline(m_hdc, points, Convert.ToInt16(points.Length));
        }

        public IntPtr SelectObject(IntPtr obj)
        {
            return Win32.SelectObject(m_hdc, obj);
        }

        public PenGDI SelectObject(PenGDI pen)
        {
            // The handle returned is the previously selected pen, converted to PenGDI.
            return (PenGDI)Win32.SelectObject(m_hdc, pen);
        }

        /// <summary>
        /// The brush handed back is the DC's, so it is marked as not owned and never deleted here.
        /// </summary>
        public BrushGDI SelectObject(BrushGDI brush)
        {
            return new BrushGDI(Win32.SelectObject(m_hdc, brush), true);
        }

        public Color TextColor
        {
            set
            {
                // The comparison is against the cached colour only, not the DC's current colour,
                // which starts as black.
                if (value == m_textColor)
                {
                    return;
                }

                int color = (value.B << 16) + (value.G << 8) + value.R;

                Win32.SetTextColor(m_hdc, color);
                m_textColor = value;
            }
            get { return m_textColor; }
        }

        public bool Transparent
        {
            set
            {
                // Opaque mode fills the text background with BackColor, while transparent mode
                // leaves it alone.
                Win32.BkgMode mode = (value) ? Win32.BkgMode.TRANSPARENT : Win32.BkgMode.OPAQUE;
                Win32.SetBkMode(m_hdc, mode);
            }
        }

        private void Release()
        {
            // The original font, pen and brush are selected back before the DC is released.
            // Clearing m_hdc afterwards makes any later call a no-op.
            if (m_hdc != IntPtr.Zero)
            {
                if (m_fontChanged)
                {
                    Win32.SelectObject(m_hdc, m_oldFont);
                }

                if (m_oldPen != IntPtr.Zero)
                {
                    Win32.SelectObject(m_hdc, m_oldPen);
                }

                if (m_oldBrush != IntPtr.Zero)
                {
                    Win32.SelectObject(m_hdc, m_oldBrush);
                }

                if (m_ownDc)
                {
                    Win32.ReleaseDC(m_hwnd, m_hdc);
                }

                m_hdc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// These values are passed as the style argument to CreatePen and match the Win32 solid,
        /// dash and null pen styles.
        /// </summary>
        public enum PenMode
        {
            Solid = 0,
            Dash = 1,
            Null = 5,
        }

        private IntPtr m_hdc;
        private IntPtr m_hwnd;
        /// <summary>
        /// Set by the first font change; it tells Release and the Font setter that m_oldFont holds
        /// the original font.
        /// </summary>
        private bool m_fontChanged;
        private IntPtr m_oldFont;
        /// <summary>
        /// Zero means no pen change has been recorded; m_oldBrush follows the same rule.
        /// </summary>
        private IntPtr m_oldPen;
        private PenGDI m_pen;
        private Color m_textColor = Color.Black;
        private IntPtr m_oldBrush;
        private BrushGDI m_brush = new BrushGDI(IntPtr.Zero);
        private FontGDI m_font;
        /// <summary>
        /// Stays true for the window constructors; FromHdc clears it.
        /// </summary>
        private bool m_ownDc = true;
    }
}
