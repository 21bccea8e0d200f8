/*
 * A message-box button that shows a single string. Its size comes from the measured text plus
 * padding. It is drawn as a bevelled rectangle whose bevel colours and background swap while it is
 * pressed. RequiredSize stores its result in Bounds, and the mouse handlers hit-test against
 * Bounds, so layout has to run before mouse tracking gives sensible answers. MouseDown sets the
 * pressed state. MouseMoved clears it and stops tracking once the pointer leaves. MouseUp reports
 * a click only when the release lands inside.
 */
using System;
using Twaddle.Interface;
using System.Drawing;

namespace Twaddle.Common.UI.MessageBox
{
    public class StringButton : IMessageBoxButton
    {
        /// <summary>
        /// Applied on every side, so each dimension grows by twice this value.
        /// </summary>
        private const int kEdgePadding = 5;

        private Font fFont;
        private bool fMouseDown;
        private string fId;
        private string fText;
        private Rectangle fBounds;

        public StringButton(string id, Font font, string text)
        {
            fId = id;
            fFont = font;
            fText = text;
        }

        public string Text
        {
            get { return fText; }
        }

        public Font Font
        {
            get { return fFont; }
            // The previous font is disposed before it is replaced, so the button treats its font
            // as its own; callers must not keep using the old instance after assigning a new one.
            set
            {
                if (fFont != null)
                {
                    fFont.Dispose();
                    fFont = null;
                }
                fFont = value;
            }
        }

        public string Id
        {
            get { return fId; }
        }

        public Rectangle Bounds
        {
            get { return fBounds; }
            set { fBounds = value; }
        }

        public Rectangle RequiredSize(IMessageBox parent, Graphics gfx)
        {
            SizeF sz = gfx.MeasureString(fText, fFont);

            // Measured sizes are fractional and are truncated after the padding is added: text
            // measuring 40.6 by 13.2 gives 50.6 by 23.2, stored as 50 by 23. The rectangle sits at
            // the origin until a caller moves it through Bounds.
            fBounds = new Rectangle(0, 0, (int)(sz.Width + kEdgePadding + kEdgePadding), (int)(sz.Height + kEdgePadding + kEdgePadding));

            return fBounds;
        }

        public void Draw(IMessageBox parent, Graphics gfx, Rectangle bounds)
        {
            Color topLeft = SystemColors.ControlLight;
            Color bottomRight = SystemColors.ControlDark;
            Color background = SystemColors.Control;

            // Swapping the light and dark edges makes the button look sunken while it is held
            // down.
            if (fMouseDown)
            {
                topLeft = SystemColors.ControlDark;
                bottomRight = SystemColors.ControlLight;
                background = SystemColors.Highlight;
            }

            using (SolidBrush backgroundBrush = new SolidBrush(background))
            {
                using (Pen topLeftPen = new Pen(topLeft))
                {
                    using (Pen bottomRightPen = new Pen(bottomRight))
                    {
                        gfx.FillRectangle(backgroundBrush, fBounds);

                        // Light edges on the left and top, dark edges on the right and bottom,
                        // traced along the rectangle passed in.
                        gfx.DrawLine(topLeftPen, bounds.Left, bounds.Bottom, bounds.Left, bounds.Top);
                        gfx.DrawLine(topLeftPen, bounds.Left, bounds.Top, bounds.Right, bounds.Top);

                        gfx.DrawLine(bottomRightPen, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
                        gfx.DrawLine(bottomRightPen, bounds.Right, bounds.Bottom, bounds.Left, bounds.Bottom);

                        using (SolidBrush brush = new SolidBrush(SystemColors.ControlText))
                        {
                            // The text is inset by the same padding that RequiredSize reserved
                            // around it.
                            gfx.DrawString(fText, fFont, brush, bounds.Left + kEdgePadding, bounds.Top + kEdgePadding);
                        }
                    }
                }
            }
        }

        public bool MouseDown(IMessageBoxButtonHandler handler, Point point)
        {
            fMouseDown = true;
            handler.RedrawButton(this);
            // Returning true asks the handler to keep sending moves and the release to this
            // button.
            return true;
        }

        public bool MouseMoved(IMessageBoxButtonHandler handler, Point point)
        {
            bool keepTracking = true;
            // Once the pointer leaves, the press is cancelled and tracking stops, so coming back
            // inside does not restore the pressed look.
            if (!fBounds.Contains(point))
            {
                keepTracking = false;
                fMouseDown = false;
                handler.RedrawButton(this);
            }
            return keepTracking;
        }

        public bool MouseUp(IMessageBoxButtonHandler handler, Point point)
        {
            fMouseDown = false;
            // A click counts only when the release is inside the stored bounds; otherwise the
            // button is just repainted in its unpressed state.
            if (fBounds.Contains(point))
            {
                handler.ButtonClicked(this);
            }
            else
            {
                handler.RedrawButton(this);
            }

            // Tracking always ends on release.
            return false;
        }
    }
}
