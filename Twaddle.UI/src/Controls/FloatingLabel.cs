/*
 * Draws a text label as a filled octagon with clipped corners and centres it within its parent.
 * Setting Text measures the string and moves and resizes the control around it with padding on
 * every side. It also rebuilds the corner polygon, which OnPaint fills with BackColor before
 * drawing the text in ForeColor. Nothing is painted until Text has been set once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Twaddle.UI.Controls
{
    public class FloatingLabel : UserControl
    {
        /// <summary>
        /// Gap in pixels between the text and the edge, added on all four sides.
        /// </summary>
        private const float kEdgePadding = 3.0f;
        /// <summary>
        /// How far each corner is cut back, in pixels, along both adjoining edges.
        /// </summary>
        private const int kEdgeRounding = 3;

        private IContainer components;

        /// <summary>
        /// The eight corner-cut points in client coordinates, empty until Text is first set.
        /// </summary>
        private List<Point> fRoundEdge = 
            new List<Point>();

        public FloatingLabel()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "TranslucentLabel";
            this.Size = new Size(141, 34);
            this.ResumeLayout(false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (fRoundEdge.Count > 0)
            {
                using (Brush background = new SolidBrush(this.BackColor))
                {
                    e.Graphics.FillPolygon(background, fRoundEdge.ToArray());

                    using (Brush highlight = new SolidBrush(this.ForeColor))
                    {
                        e.Graphics.DrawString(Text, this.Font, highlight, kEdgePadding, kEdgePadding);
                    }
                }
            }
        }

        /// <summary>
        /// A fill with a fully transparent colour draws nothing, so the usual background is not
        /// painted.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            using (Brush background = new SolidBrush(Color.Transparent))
            {
                e.Graphics.FillRectangle(background, this.ClientRectangle);
            }
        }

        public override string Text
        {
            get { return base.Text; }
            // Needs a Parent, since the label centres itself inside it.
            set
            {
                base.Text = value;

                // Captured before resizing so the old bounds can still be repainted on the parent
                // below.
                Rectangle screenRectangle = this.RectangleToScreen(ClientRectangle);

                using (Graphics g = this.CreateGraphics())
                {
                    SizeF textSize = g.MeasureString(Text, this.Font);

                    // Parent sizes are integers, so the first division truncates. For a 240-wide
                    // parent and 100-wide text, Left = 120 - 50 - 3 = 67 and Width = 106.
                    this.Left = (int)Math.Round(Parent.Width / 2 - textSize.Width / 2 - kEdgePadding);
                    this.Top = (int)Math.Round(Parent.Height / 2 - textSize.Height / 2 - kEdgePadding);
                    this.Width = (int)Math.Round(textSize.Width + kEdgePadding + kEdgePadding);
                    this.Height = (int)Math.Round(textSize.Height + kEdgePadding + kEdgePadding);
                }

                fRoundEdge.Clear();
                // With Width 106 and Height 26 the points run (0,3), (0,23), (3,26), (103,26),
                // (106,23), (106,3), (103,0), (3,0), cutting each corner by 3.
                fRoundEdge.Add(new Point(0, kEdgeRounding));
                fRoundEdge.Add(new Point(0, Height - kEdgeRounding));
                fRoundEdge.Add(new Point(kEdgeRounding, Height));
                fRoundEdge.Add(new Point(Width - kEdgeRounding, Height));
                fRoundEdge.Add(new Point(Width, Height - kEdgeRounding));
                fRoundEdge.Add(new Point(Width, kEdgeRounding));
                fRoundEdge.Add(new Point(Width - kEdgeRounding, 0));
                fRoundEdge.Add(new Point(kEdgeRounding, 0));

                // Repaints the parent's area only when the label's old width was larger than its
                // current width, since the smaller label no longer covers all of it.
                if (screenRectangle.Width > ClientRectangle.Width)
                {
                    Parent.Invalidate(Parent.RectangleToClient(screenRectangle));
                }
                Invalidate();
            }
        }
    }
}
