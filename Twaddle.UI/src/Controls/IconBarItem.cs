using System;
using System.Drawing;

using OpenNETCF.Drawing.Imaging;

using Twaddle.Common.UI.Utilities;
using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.Controls
{
	/// <summary>
	/// The default icon bar tile: its image centred in the tile, on a gradient while selected. The
	/// item owns the image and disposes it.
	/// </summary>
	public class IconBarItem : IIconBarItem
	{
		private const int kPadding = 3;

		private IDependencyResolver fResolver;
		private IDisposableImage fImage;

		public IconBarItem(IDependencyResolver resolver, IDisposableImage image)
		{
			fResolver = resolver;
			fImage = image;
		}

		#region IIconBarItem Members

		public void Draw(IIconBar parent, IFontRepository fontRepo, Graphics gfx, Rectangle bounds, IIconBarItemDrawFlags flags)
		{
			if ((flags & IIconBarItemDrawFlags.Selected) == IIconBarItemDrawFlags.Selected)
			{
				using (TextureBrush brush = LinearGradientBrush.HorizontalGradientBrush(SystemColors.Highlight, SystemColors.ControlDark, bounds.Height))
				{
					// The brush tiles from the top of the bar, so it is moved down to the tile's row.
					brush.TranslateTransform(0, bounds.Top);
					gfx.FillRectangle(brush, bounds);
				}
			}

			// The image is drawn last: the Graphics cannot be drawn on while its HDC is held.
			Size size = ImageSize();
			int x = bounds.Left + (bounds.Width - size.Width) / 2;
			int y = bounds.Top + (bounds.Height - size.Height) / 2;
			using (HDC hdc = new HDC(gfx))
			{
				fImage.Draw(hdc.Handle, new RECT(x, y, x + size.Width, y + size.Height), null);
			}
		}

		public Size RequiredSize(IIconBar parent, Graphics gfx, Rectangle totalArea)
		{
			Size size = ImageSize();
			return new Size(size.Width + kPadding + kPadding, size.Height + kPadding + kPadding);
		}

		public void Init(IIconBar parent)
		{
		}

		public void Pulse()
		{
		}

		#endregion

		/// <summary>
		/// The image at the main form's scale, e.g. a 32x32 icon on a 192 DPI screen is 64x64.
		/// </summary>
		private Size ImageSize()
		{
			ImageInfo info;
			fImage.GetImageInfo(out info);
			IGuiScaleInfo scale = fResolver.Resolve<ITwaddleFormControlHost>();
			return new Size((int)Math.Round(info.Width * scale.ScaleX), (int)Math.Round(info.Height * scale.ScaleY));
		}

		#region IDisposable Members

		public void Dispose()
		{
			fImage.Dispose();
		}

		#endregion
	}
}
