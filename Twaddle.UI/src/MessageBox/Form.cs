using System;
using System.Drawing;
using System.Windows.Forms;

using Twaddle.Interface;
using Twaddle.UI.Controls;

namespace Twaddle.UI.MessageBox
{
	/// <summary>
	/// The modal window behind MessageBox: the content text above one row of buttons, centred
	/// along the bottom. A click on a button closes it and records that button's id.
	/// </summary>
	public class Form : BaseForm, IMessageBoxButtonHandler
	{
		private const int kPadding = 8;

		private IDependencyResolver fResolver;
		private IMessageBox fOwner;
		private string fContent;
		private IMessageBoxButton[] fButtons;
		private IMessageBoxButton fTracking;
		private string fClosingButtonId = string.Empty;

		public Form(IDependencyResolver resolver, IMessageBox owner, string title, string content, IMessageBoxButton[] buttons)
		{
			fResolver = resolver;
			fOwner = owner;
			fContent = content;
			fButtons = buttons;

			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.MinimizeBox = false;
			this.Text = title;
		}

		/// <summary>
		/// Empty until a button has closed the form.
		/// </summary>
		public string ClosingButtonId
		{
			get { return fClosingButtonId; }
		}

		#region IMessageBoxButtonHandler Members

		public void RedrawButton(IMessageBoxButton button)
		{
			Invalidate(button.Bounds);
		}

		public void ButtonClicked(IMessageBoxButton button)
		{
			fClosingButtonId = button.Id;
			this.DialogResult = DialogResult.OK;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Under Mono a box opened from an Options menu item finds the pointer still grabbed by the
		/// main form, which would take the first tap; taking and releasing it hands taps to the box.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Capture = true;
			Capture = false;
		}

		/// <summary>
		/// The buttons are laid out on every paint: each measures itself at 0,0 and is then moved
		/// into the row. For example, two 50 wide buttons on a 240 wide form start at x = 66.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics gfx = e.Graphics;

			int width = -kPadding;
			int height = 0;
			foreach (IMessageBoxButton button in fButtons)
			{
				Rectangle size = button.RequiredSize(fOwner, gfx);
				width += size.Width + kPadding;
				height = Math.Max(height, size.Height);
			}

			int x = (ClientSize.Width - width) / 2;
			int y = ClientSize.Height - height - kPadding;
			foreach (IMessageBoxButton button in fButtons)
			{
				Rectangle bounds = new Rectangle(x, y, button.Bounds.Width, button.Bounds.Height);
				button.Bounds = bounds;
				button.Draw(fOwner, gfx, bounds);
				x += bounds.Width + kPadding;
			}

			using (Brush brush = new SolidBrush(ForeColor))
			{
				gfx.DrawString(fContent, Font, brush, new RectangleF(kPadding, kPadding, ClientSize.Width - kPadding * 2, y - kPadding * 2));
			}
		}

		/// <summary>
		/// A press is followed by the button it started on until it is lifted or the button lets
		/// it go.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Point point = new Point(e.X, e.Y);
			fTracking = Array.Find(fButtons, delegate(IMessageBoxButton button) { return button.Bounds.Contains(point); });
			if (fTracking != null && !fTracking.MouseDown(this, point))
			{
				fTracking = null;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (fTracking != null && !fTracking.MouseMoved(this, new Point(e.X, e.Y)))
			{
				fTracking = null;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (fTracking != null)
			{
				IMessageBoxButton button = fTracking;
				fTracking = null;
				button.MouseUp(this, new Point(e.X, e.Y));
			}
		}

		#endregion
	}
}
