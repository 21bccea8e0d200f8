/*
 * Paints a bitmap scaled to fit the control with its aspect ratio kept, centred, and fills the
 * uncovered margins with the back colour. With Restrict on, the image is not drawn larger than its
 * own size. Setting either property repaints. The control does not dispose a bitmap it replaces.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Twaddle.Plugin.Basic.PicturePostFormControl
{
	public class AspectRatioPictureBox : System.Windows.Forms.Control
	{
		#region Properties

		public Bitmap Image
		{
			get { return fImage; }
			set
			{
				fImage = value;
				Invalidate();
			}
		}

		public bool Restrict
		{
			get { return fRestrict; }
			set
			{
				fRestrict = value;
				Invalidate();
			}
		} 

		#endregion

		#region Data

		private Bitmap fImage;
		private bool fRestrict; 

		#endregion

		#region Control Overrides

		protected override void OnResize(EventArgs e)
		{
			Invalidate();
			base.OnResize(e);
		}

		/// <summary>
		/// Left empty so the background is not erased before OnPaint; the margins are filled there
		/// instead.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (fImage != null)
			{
				Rectangle source = new Rectangle(0, 0, fImage.Width, fImage.Height);
				Rectangle dest;
				// A 400x300 image (ratio 1.33) in a 200x100 client (ratio 2.0) takes this branch:
				// height 100, width 400*100/300 in integer arithmetic, 133, and offset x
				// (200-133)/2 = 33.
				if ((((float)fImage.Width / (float)fImage.Height) < ((float)ClientSize.Width / (float)ClientSize.Height)))
				{
					// scaled from tall
					int height = ClientSize.Height;
					if (fRestrict)
					{
						height = Math.Min(height, fImage.Height);
					}
					int offsety = (ClientSize.Height - height) / 2;
					float width = (height * fImage.Width) / fImage.Height;
					int offsetx = (int)((ClientSize.Width - width) / 2f);

					dest = new Rectangle(offsetx, offsety, (int)width, height);
				}
				else
				{
					// scaled from wide
					int width = ClientSize.Width;
					if (fRestrict)
					{
						width = Math.Min(width, fImage.Width);
					}
					int offsetx = (ClientSize.Width - width) / 2;
					float height = (width * fImage.Height) / fImage.Width;
					int offsety = (int)((ClientSize.Height - height) / 2f);

					dest = new Rectangle(offsetx, offsety, width, (int)height);
				}

				e.Graphics.DrawImage(fImage, dest, source, GraphicsUnit.Pixel);
				// paint background
				using (Brush brush = new SolidBrush(BackColor))
				{

					e.Graphics.FillRectangle(brush, 0, 0, dest.Left, Height);
					e.Graphics.FillRectangle(brush, 0, 0, Width, dest.Top);
					e.Graphics.FillRectangle(brush, 0, dest.Bottom, Width, Bottom - dest.Bottom);
					e.Graphics.FillRectangle(brush, dest.Right, 0, Right - dest.Right, Height);
				}
			}
			else
			{
				using (Brush brush = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(brush, e.ClipRectangle);
				}
			}
		} 

		#endregion
	}
}
