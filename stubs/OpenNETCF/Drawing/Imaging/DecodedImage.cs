// Stand-in for the IImage objects the Imaging API's factory hands out: a decoded bitmap drawn into a
// device context with its alpha.
using System;
using System.Drawing;

namespace OpenNETCF.Drawing.Imaging
{
	internal class DecodedImage : IImage
	{
		private Bitmap fBitmap;

		public DecodedImage(Bitmap bitmap)
		{
			fBitmap = bitmap;
		}

		public int GetImageInfo(out ImageInfo info)
		{
			info.Width = (uint)fBitmap.Width;
			info.Height = (uint)fBitmap.Height;
			return 0;
		}

		/// <summary>
		/// Scales the whole image into dstRect; the program always passes a null srcRect.
		/// </summary>
		public int Draw(IntPtr hdc, RECT dstRect, RECT srcRect)
		{
			using (Graphics gfx = Graphics.FromHdc(hdc))
			{
				Rectangle dst = new Rectangle(dstRect.left, dstRect.top, dstRect.Size.Width, dstRect.Size.Height);
				gfx.DrawImage(fBitmap, dst, 0, 0, fBitmap.Width, fBitmap.Height, GraphicsUnit.Pixel);
			}
			return 0;
		}
	}
}
