using System;
using System.Drawing;
using OpenNETCF.Drawing.Imaging;

namespace Twaddle.Interface
{
	public interface IDisposableImage : IImage, IDisposable
	{
	}

	/// <summary>
	/// Loads images by path; the CallerMustDispose properties say whether the caller owns what it
	/// gets.
	/// </summary>
	public interface IImageFactory : IDependency, IDisposable
	{
		IDisposableImage TransparentImage(string path, PathBase pathBase);
		Image Image(string path, PathBase pathBase);
		Icon Icon(string path, PathBase pathBase, int width, int height);

		bool CallerMustDisposeTransparentImage { get; }
		bool CallerMustDisposeImage { get; }
		bool CallerMustDisposeIcon { get; }
	}
}
