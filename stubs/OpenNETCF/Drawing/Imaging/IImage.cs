// Stand-in for OpenNETCF.Drawing.Imaging's IImage: an image the program draws into a device context.
using System;

namespace OpenNETCF.Drawing.Imaging
{
	/// <summary>
	/// Only GetImageInfo and Draw are declared here, whereas the Imaging API's IImage also has
	/// methods such as GetThumbnail and PushIntoSink.
	/// </summary>
	public interface IImage
	{
		int GetImageInfo(out ImageInfo info);
		int Draw(IntPtr hdc, RECT dstRect, RECT srcRect);
	}

	/// <summary>
	/// Of the native ImageInfo's fields, only Width and Height are kept.
	/// </summary>
	public struct ImageInfo
	{
		public uint Width;
		public uint Height;
	}

	public class RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public RECT(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public System.Drawing.Size Size
		{
			get { return new System.Drawing.Size(right - left, bottom - top); }
		}
	}
}
