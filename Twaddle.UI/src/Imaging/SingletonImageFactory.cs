/*
 * Caches images, transparent images and icons by their resolved path, so ImageLoader loads each
 * one only once. The three dictionaries are static, so all instances share them, and each is
 * locked on itself while it is read or changed. When avatars are updated, every entry is dropped
 * without being disposed, so the next request loads it again. On hibernate, the entries are
 * disposed and then dropped. The factory keeps ownership of everything it returns, which is why
 * all three CallerMustDispose properties return false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using Twaddle.Interface;
using Twaddle.UI.MiniDI.Attributes;

namespace Twaddle.UI.Imaging
{
	[Singleton]
	class SingletonImageFactory : IImageFactory
	{
		private static Dictionary<string, Image> fImage = new Dictionary<string, Image>();
		private static Dictionary<string, IDisposableImage> fTransparentImage = new Dictionary<string, IDisposableImage>();
		private static Dictionary<string, Icon> fIcon = new Dictionary<string, Icon>();

		private IPathResolver fResolver;
		private ImageLoader fLoader = new ImageLoader();

		public SingletonImageFactory(IPathResolver resolver)
		{
			fResolver = resolver;
			// Subscribes to the avatar and hibernate events here; Dispose removes the same
			// handlers.
			MiniDI.Container.Resolver.Resolve<Twaddle.Interface.IEventSource>().AvatarsUpdated += new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
			MobileDevice.Hibernate += new EventHandler(MobileDevice_Hibernate);
		}

		#region IImageFactory Members

		public Twaddle.Interface.IDisposableImage TransparentImage(string path, Twaddle.Interface.PathBase pathBase)
		{
			// The path is resolved first, so the same file reached through different bases shares
			// one cache entry.
			path = fResolver.Resolve(path, pathBase);			

			IDisposableImage image = null;
			lock(fTransparentImage)
			{
				// Whatever the loader returns is stored, so a failed load is not tried again until
				// the cache is cleared.
				if (!fTransparentImage.TryGetValue(path, out image))
				{
					image = fLoader.TransparentImage(path);					
					fTransparentImage[path] = image;
				}
			}
			
			return image;
		}

		public Image Image(string path, Twaddle.Interface.PathBase pathBase)
		{            
			path = fResolver.Resolve(path, pathBase);
            
			Image image = null;
			lock(fImage)
			{
				if (!fImage.TryGetValue(path, out image))
				{
					image = fLoader.Image(path);
                    
					fImage[path] = image;
				}
			}
			
			return image;
		}

		public Icon Icon(string path, Twaddle.Interface.PathBase pathBase, int width, int height)
		{
			path = fResolver.Resolve(path, pathBase);
			// The size is part of the key, so one file at 16×16 and at 32×32 is cached as two
			// entries, such as "x.ico_16x16".
			string key = string.Format("{0}_{1}x{2}", path, width, height);

			Icon icon = null;
			lock(fIcon)
			{
				if (!fIcon.TryGetValue(key, out icon))
				{
					icon = fLoader.Icon(path, width, height);					
					fIcon[key] = icon;
				}
			}

			return icon;
		}

		#endregion

		#region IImageFactory Members


		/// <summary>
		/// Callers must not dispose what they get, because the same object stays in the cache and
		/// is handed out again.
		/// </summary>
		public bool CallerMustDisposeTransparentImage 
		{ 
			get
			{
				return false;
			}
		}

		public bool CallerMustDisposeImage
		{ 
			get
			{
				return false;
			}
		}

		public bool CallerMustDisposeIcon
		{ 
			get
			{
				return false;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			fLoader.Dispose();
			MiniDI.Container.Resolver.Resolve<Twaddle.Interface.IEventSource>().AvatarsUpdated -= new EventHandlers.AvatarsUpdatedHandler(AvatarsUpdated);
			MobileDevice.Hibernate -= new EventHandler(MobileDevice_Hibernate);
		}

		#endregion



		/// <summary>
		/// Clearing without disposing leaves objects already handed out usable by whoever holds
		/// them.
		/// </summary>
		private void AvatarsUpdated(IPlugin source)
		{
			lock(fImage)
				fImage.Clear();
			lock(fTransparentImage)
				fTransparentImage.Clear();
			lock(fIcon)
				fIcon.Clear();
		}

		/// <summary>
		/// On hibernate, each cached image is disposed and then removed, so nothing holds a
		/// disposed object. The next request reloads it. A missing file was cached as null, which
		/// has nothing to dispose.
		/// </summary>
		private void MobileDevice_Hibernate(object sender, EventArgs e)
		{
			lock(fImage)
			{
				foreach(Image image in fImage.Values)
				{
					if (image != null)
						image.Dispose();
				}
				fImage.Clear();
			}

			lock(fTransparentImage)
			{
				foreach(IDisposableImage image in fTransparentImage.Values)
				{
					if (image != null)
						image.Dispose();
				}
				fTransparentImage.Clear();
			}

			lock(fIcon)
			{
				foreach(Icon icon in fIcon.Values)
				{
					if (icon != null)
						icon.Dispose();
				}
				fIcon.Clear();
			}
		}
	}
}
