/*
 * Wraps another image factory and passes each call through unchanged, except Image, which gives
 * the default avatar from Cache.AvatarCache when the wrapped factory returns null. The disposal
 * flags come from the wrapped factory, and disposing this object disposes the wrapped one.
 */
using System.Drawing;
using Twaddle.Interface;

namespace Twaddle.UI.Imaging
{
	/// <summary>
	/// Hands every call to the factory it wraps, except that an image which is not found gives the
	/// default avatar.
	/// </summary>
	class DefaultIconImageFactory : IImageFactory
	{
		private IImageFactory fFactory;

		public DefaultIconImageFactory(IImageFactory factory)
		{
			fFactory = factory;
		}

		public IDisposableImage TransparentImage(string path, PathBase pathBase)
		{
			return fFactory.TransparentImage(path, pathBase);
		}

		public Image Image(string path, PathBase pathBase)
		{
			Image image = fFactory.Image(path, pathBase);
			// Only a null result is replaced, so callers of Image always get an image back.
			if (image == null)
			{
				image = Cache.AvatarCache.Default();
			}

			return image;
		}

		public Icon Icon(string path, PathBase pathBase, int width, int height)
		{
			return fFactory.Icon(path, pathBase, width, height);
		}

		public bool CallerMustDisposeTransparentImage
		{
			get { return fFactory.CallerMustDisposeTransparentImage; }
		}

		public bool CallerMustDisposeImage
		{
			get { return fFactory.CallerMustDisposeImage; }
		}

		public bool CallerMustDisposeIcon
		{
			get { return fFactory.CallerMustDisposeIcon; }
		}

		/// <summary>
		/// The wrapper owns the wrapped factory, so the wrapped factory must not be disposed
		/// separately.
		/// </summary>
		public void Dispose()
		{
			fFactory.Dispose();
		}
	}
}
