using System;
using System.IO;
using System.Runtime.InteropServices;
using OpenNETCF.Drawing.Imaging;
using Twaddle.Interface;

namespace Twaddle.UI.Imaging
{
	/// <summary>
	/// Owns a decoded image together with the stream it was read from and the COM wrapper of that
	/// stream, and releases all three on Dispose.
	/// </summary>
	public class DisposableImage : IDisposableImage
	{
		private IImage fImage;
		private Stream fStream;
		private StreamOnFile fComStream;

		public DisposableImage(IImage image, Stream stream, StreamOnFile comStream)
		{
			fImage = image;
			fStream = stream;
			fComStream = comStream;
		}

		public int GetImageInfo(out ImageInfo info)
		{
			return fImage.GetImageInfo(out info);
		}

		public int Draw(IntPtr hdc, RECT dstRect, RECT srcRect)
		{
			return fImage.Draw(hdc, dstRect, srcRect);
		}

		public void Dispose()
		{
			if (fImage != null && Marshal.IsComObject(fImage))
				Marshal.ReleaseComObject(fImage);
			fImage = null;
			fComStream = null;

			fStream.Dispose();
		}
	}
}
