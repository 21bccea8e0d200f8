/*
 * Draws word-wrapped text sized to the control's width. Setting Text or Font, or resizing the
 * control, calls Layout. Layout wraps the text into positioned lines with LineSplit, stores them
 * in fLines, sets Height to fit and invalidates the control. OnPaint then only draws the stored
 * lines through GDI. fOldWidth holds the width of the last wrap, so further resizes at the same
 * width do no work.
 */
namespace Twaddle.Common.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using Contracts = System.Diagnostics.Contracts;
    using Twaddle.Common.UI.Utilities;
    using Twaddle.Interface;

    /// <summary>
    /// Provides a label whose text is wrapped over more than one line to fit the control's width.
    /// </summary>
    public class MultiLineLabel : UserControl
    {
        /// <summary>
        /// Inset on every side: lines start at (5,5), wrap within the width minus 10, and 5 is
        /// added below the wrapped height.
        /// </summary>
        private const int kEdgePadding = 5;

        private string fRawText;
        private List<TextLine> fLines = new List<TextLine>();
        private int fOldWidth;
        private System.ComponentModel.IContainer components;

        public MultiLineLabel()
        {
            InitializeComponent();

            fOldWidth = this.Width;
        }

        public override string Text
        {
            set 
            { 
                fRawText = value; 
                // -1 never equals a real width, so Layout re-wraps even when the width has not
                // changed.
                fOldWidth = -1;
                
                Layout();
            }
            get { return fRawText; }
        }

        protected override void OnResize(EventArgs e)
        {
            Layout();
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
                fOldWidth = -1;
                Layout();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            IntPtr hfont = this.Font.ToHfont();
            using (HDC hdc = new HDC(e.Graphics))
            using (GDI gdi = GDI.FromHdc(hdc.Handle))
            {

                gdi.TextColor = this.ForeColor;
                gdi.Font = new FontGDI(hfont);

                foreach (TextLine line in fLines)
                {
                    gdi.ExtTextOut(line.TopLeft.X, line.TopLeft.Y, line.Text);
                }
            }
            // The font handle made for this paint is deleted once the DC has its own font back.
            Win32.DeleteObject(hfont);
        }

        /// <summary>
        /// Re-wraps once text is set, when the width differs from the last wrap. Setting
        /// Height can raise a resize, which re-enters here and exits early because fOldWidth was
        /// already current or equal.
        /// </summary>
        private void Layout()
        {
            if (fRawText != null && fOldWidth != this.Width)
            {
                int height = 0;
                // For a control 200 pixels wide, the lines are measured against 190 pixels, and
                // height comes back as the total wrapped height.
                fLines = SplitString(fRawText, this.Width, out height);

                Invalidate();

                this.Height = height + kEdgePadding;

                fOldWidth = this.Width;
            }
        }

        private List<TextLine> SplitString(string text, int maxWidth, out int height)
        {
            List<TextLine> lines = new List<TextLine>();

            // The 1x1 bitmap only supplies a Graphics for measuring text; nothing is drawn on it.
            using (Bitmap image = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            using (Graphics gfx = Graphics.FromImage(image))
            {
                ICollection<TextLine> wrapped = LineSplit.Split(gfx, this.Font, 
                    text, new Point(kEdgePadding, kEdgePadding), kEdgePadding, 
                    maxWidth - kEdgePadding - kEdgePadding, out height);

                // Copies the splitter's collection into a new list that Layout then keeps.
                foreach (TextLine line in wrapped)
                {
                    lines.Add(line);
                }
            }

            return lines;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only on an explicit Dispose, not when called from a
            // finaliser.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
