/*
 * A Windows CE text box that draws a character-count label centred over its own client area.
 * Recalculate builds the label text from the current text length and MaxChars according to the
 * display mode, measures it, stores a centred rectangle and invalidates. The property setters,
 * text changes and resizes all feed into it. WndProc takes over paint messages that arrive without
 * a device context: it renders OnPaint and then the native edit painting into an off-screen
 * bitmap, and copies that bitmap to the window in one blit. OnPaint draws the stored label using
 * the stored rectangle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Twaddle.Common.UI.Utilities;

namespace Twaddle.UI.Controls
{
    public class CountingCharacterTextBox : OpenNETCF.Windows.Forms.TextBox2
    {
        /// <summary>
        /// Added to both sides of the label horizontally but only once vertically when Recalculate
        /// sizes the label rectangle.
        /// </summary>
        private const float kEdgePadding = 3.0f;

        /// <summary>
        /// Window message identifiers, matched in WndProc and in the nested message filter.
        /// </summary>
        private const int kWmPaint = 0x000F;
        private const int kWmEraseBackground = 0x0014;
        private const int kWmCtlColorEdit = 0x0133;
        private const int kWmCtlColorListBox = 0x0134;
        private const int kWmCtlColorScrollBar = 0x0137;
        private const int kWmCtlColorStatic = 0x0138;
        private const int kWmEnterMenuLoop = 0x0211;
        private const int kWmExitMenuLoop = 0x0212;

        #region Private members

        private int fMaxChars;
        private DisplayMode fDisplayMode;
        private Color fCountColour;
        private Font fCountFont;

        /// <summary>
        /// Label text and rectangle are written together by Recalculate and only read by OnPaint,
        /// so they are stale until Recalculate runs after any change of length, MaxChars, mode,
        /// font or size.
        /// </summary>
        private string fText;
        private RectangleF fTextRect;
        private bool fStandardFirst = true;
        private bool fStandardLast = false;
        private bool fStandardMiddle = false;

        private int fSavedFrameNumber = 0;
        #endregion

        public class ParentScrollFilter : OpenNETCF.Windows.Forms.IMessageFilter
        {
            private CountingCharacterTextBox fParent;

            public ParentScrollFilter(CountingCharacterTextBox parent)
            {
                fParent = parent;
            }

            #region IMessageFilter Members

            /// <summary>
            /// Returns true only for scrollbar colour messages, which under the IMessageFilter
            /// convention keeps that message from being dispatched; every other message passes
            /// through.
            /// </summary>
            public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m)
            {
                if (m.Msg != kWmCtlColorScrollBar) return false;
                else return true;
            }            

            #endregion
        }

        #region Constructors, etc.


        public enum DisplayMode
        { None, CharactersEntered, CharactersRemaining, CharactersOfTotal };


        public CountingCharacterTextBox()
            : this(-1)
        { }


        /// <summary>
        /// The count colour and font are copied from ForeColor and Font here, so later changes to
        /// those properties do not reach the label unless CountColour or CountFont is set.
        /// Recalculate runs last, so the label text and rectangle exist before the first paint; the
        /// parameterless constructor passes -1.
        /// </summary>
        public CountingCharacterTextBox(int maxChars)
            : base()
        {
            fMaxChars = maxChars;
            fCountColour = this.ForeColor;
            fCountFont = this.Font;
            fDisplayMode = DisplayMode.CharactersOfTotal;
            Recalculate();
        }
        #endregion

        /// <summary>
        /// Amount of max allowed chars.  Note, this doesn't impose any length
        /// on the underlying TextBox; instead it's just here to allow this
        /// control to keep track of what things are and print text correctly.
        /// </summary>
        public int MaxChars
        {
            get { return fMaxChars; }
            set { fMaxChars = value; Recalculate(); }
        }


        /// <summary>
        /// Mode to display the character count
        /// </summary>
        public DisplayMode Display
        {
            get { return fDisplayMode; }
            set { fDisplayMode = value; Recalculate(); }
        }


        /// <summary>
        /// Colour of the notification/counter text
        /// </summary>
        public Color CountColour
        {
            get { return fCountColour; }
            // Colour affects only drawing, not the measured size, so a repaint is enough; the font
            // setter goes through Recalculate because the rectangle depends on the font.
            set { fCountColour = value; Invalidate(); }
        }


        /// <summary>
        /// Font to be used for the character display
        /// </summary>
        public Font CountFont
        {
            get { return fCountFont; }
            set { fCountFont = value; Recalculate(); }
        }


        #region Override protected methods


        /// <summary>
        /// Draw our element
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (SolidBrush back = new SolidBrush(BackColor))
            {
                // Only the clip rectangle is filled, not the whole client area.
                e.Graphics.FillRectangle(back, e.ClipRectangle);
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (fDisplayMode != DisplayMode.None)
            {
                using (SolidBrush text = new SolidBrush(fCountColour))
                {
                    e.Graphics.DrawString(fText, fCountFont, text, fTextRect);
                }
            }
        }


        /// <summary>
        /// Class is disposing.  Let's clean up. The count font is the control's own Font or one
        /// the caller set, so it is left to its owner.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose (disposing);
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged (e);
            // In None mode, text edits and resizes skip recalculation; switching Display back
            // through its setter recalculates immediately.
            if (fDisplayMode != DisplayMode.None)
            {
                Recalculate();            
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize (e);
            if (fDisplayMode != DisplayMode.None)
            {
                Recalculate();            
            }
        }

        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
        {
            switch (m.Msg)
            {
                case kWmEraseBackground:
                case kWmCtlColorEdit:
                case kWmCtlColorListBox:
                case kWmCtlColorScrollBar:
                case kWmCtlColorStatic:
                case kWmEnterMenuLoop:
                    base.WndProc(ref m);
                    break;
                case kWmExitMenuLoop:
                    base.WndProc(ref m);
                    // After a menu loop ends, the whole client area is invalidated so that any
                    // part a menu covered is painted again.
                    Invalidate(ClientRectangle);
                    break;

                // paint
                case kWmPaint:
                    // A zero WParam means no device context was supplied, so one is opened with
                    // BeginPaint here and must be closed with EndPaint afterwards.
                    if (m.WParam == System.IntPtr.Zero)
                    {
                        Utilities.Win32.PAINTSTRUCT ps
                            = new Utilities.Win32.PAINTSTRUCT();
                        IntPtr hdc = Utilities.Win32.BeginPaint(m.HWnd, ref ps);

                        #region Internal GDI Buffer
                        // The off-screen buffer matches the client size, and the blit below copies
                        // it from origin to origin.
                        using (Bitmap buffer = new Bitmap(ClientRectangle.Width, ClientRectangle.Height))
                        {
                            using (System.Drawing.Graphics g = Graphics.FromImage(buffer))
                            {
                                using (HDC bufferDC = new HDC(g))
                                {
                                    // Putting the buffer's device context in WParam makes the base
                                    // handler treat the message as carrying a supplied context, so
                                    // the native control paints into the buffer instead of the
                                    // screen.
                                    m.WParam = bufferDC.Handle;
                                    PaintEventArgs e = new PaintEventArgs(g, ClientRectangle);
                                    // OnPaint draws the count into the buffer first; base.WndProc
                                    // then paints the native edit content into the same buffer, so
                                    // the edit's output lands over the label.
                                    OnPaint(e);

                                    base.WndProc(ref m);

                                    // The finished frame reaches the window in a single copy
                                    // rather than as two separate drawing passes.
                                    Utilities.Win32.BitBlt(hdc,0, 0,
                                        ClientRectangle.Width, ClientRectangle.Height,
                                        bufferDC.Handle, 0, 0,
                                        Utilities.Win32.ERop.SRCCOPY);
                                }
                            }
                            buffer.Save(string.Format("{0}.jpg", fSavedFrameNumber++), System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        #endregion

                        Utilities.Win32.EndPaint(hdc, ref ps);
                    }
                    else
                    {
                        // When a device context is supplied, the message passes through
                        // unbuffered, and OnPaint is not called explicitly on this path.
                        base.WndProc(ref m);
                    }
                    break;
                default:
                    base.WndProc(ref m);
                    break;
                
            }
        }


        #endregion

        #region Private methods/action helpers


        /// <summary>
        /// Something has changed.  Let's recalculate the metrics
        /// and repaint the (contraint) textbox.
        /// </summary>
        private void Recalculate()
        {
            // Update our display text
            switch (fDisplayMode)
            {
                // For example, with 12 characters typed and MaxChars 140, the modes give "12", "12
                // / 140" and "128"; None matches no case and leaves the previous text in place.
                case DisplayMode.CharactersEntered:
                    fText = string.Format("{0}", Text.Length);
                    break;

                case DisplayMode.CharactersOfTotal:
                    fText = string.Format("{0} / {1}", Text.Length, fMaxChars);
                    break;

                case DisplayMode.CharactersRemaining:
                    // This goes negative once the text is longer than MaxChars, e.g. 150
                    // characters against 140 gives "-10".
                    fText = string.Format("{0}", fMaxChars - Text.Length);
                    break;
            }

            // Measure the dimensions of our text
            using (Bitmap bitmap = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format16bppRgb565))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The one-pixel bitmap exists only to obtain a Graphics for font measurement.
                    SizeF theSize = g.MeasureString(fText, fCountFont);
                    
                    // Draw a nice rectangle around our count in the middle of the control
                    fTextRect = new RectangleF(
                        ClientRectangle.Width / 2 - theSize.Width / 2 - kEdgePadding,
                        ClientRectangle.Height / 2 - theSize.Height / 2,
                        theSize.Width + kEdgePadding + kEdgePadding,
                        theSize.Height + kEdgePadding);
                }
            }

            // Invalidating here means every caller of Recalculate also triggers a repaint.
            Invalidate();
        }
        #endregion
    }
}
