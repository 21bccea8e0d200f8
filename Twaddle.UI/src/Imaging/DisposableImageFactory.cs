/*
 * Caches the raw file bytes of images, transparent images and icons, keyed by resolved path, and
 * builds a new object from those bytes through a per-instance ImageLoader on each request. The
 * three caches are static, so every instance shares them, and each is locked on its own
 * dictionary. Avatar updates and device hibernation empty all three, and Dispose or the finalizer
 * unhooks both handlers and disposes the loader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Twaddle.Interface;
using Microsoft.WindowsCE.Forms;
using Twaddle.UI.MiniDI;
namespace Twaddle.UI.Imaging
{
    public class DisposableImageFactory
    {
        public DisposableImageFactory(IPathResolver resolver)
        {
            fResolver = resolver;
            Container.Resolver.Resolve<IEventSource>().AvatarsUpdated += AvatarsUpdated;
            MobileDevice.Hibernate += MobileDevice_Hibernate;
        }

        ~DisposableImageFactory()
        {
            Dispose(false);
        }
        public IDisposableImage TransparentImage(String path, PathBase pathBase)
        {
            // The cache key is the resolved path, not the string the caller passed.
            path = fResolver.Resolve(path, pathBase);
            byte[] data = null;
            // The lookup and the file read both happen under the lock, so concurrent first
            // requests for a path read the file once; the conversion below runs outside the lock.
            lock (fTransparentImage)
                if (!fTransparentImage.TryGetValue(path, out data))
                {
                    data = ImageLoader.ReadFile(path);
                    fTransparentImage[path] = data;
                }
            // Only the bytes are cached, so each call returns a distinct object.
            return fLoader.TransparentImage(data);
        }

        public Image Image(String path, PathBase pathBase)
        {
            path = fResolver.Resolve(path, pathBase);
            byte[] data = null;
            lock (fImage)
                if (!fImage.TryGetValue(path, out data))
                {
                    data = ImageLoader.ReadFile(path);
                    fImage[path] = data;
                }
            return fLoader.Image(data);
        }

        public Icon Icon(String path, PathBase pathBase, Int32 width, Int32 height)
        {
            path = fResolver.Resolve(path, pathBase);
            byte[] data = null;
            lock (fIcon)
                if (!fIcon.TryGetValue(path, out data))
                {
                    data = ImageLoader.ReadFile(path);
                    fIcon[path] = data;
                }
            // Icons are cached by path alone, and width and height are applied at conversion, so
            // one entry serves every requested size.
            return fLoader.Icon(data, width, height);
        }

        /// <summary>
        /// True because each returned object is new and belongs to the caller.
        /// </summary>
        public Boolean CallerMustDisposeImage { get { return true; } }
        public Boolean CallerMustDisposeIcon { get { return true; } }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Private Members

        private ImageLoader fLoader = new ImageLoader();

        /// <summary>
        /// Being static, these are cleared by the handlers of any instance.
        /// </summary>
        private static Dictionary<String, Byte[]> fImage = new Dictionary<string, byte[]>();
        private static Dictionary<String, Byte[]> fTransparentImage = new Dictionary<string, byte[]>();
        private static Dictionary<String, Byte[]> fIcon = new Dictionary<string, byte[]>();

        private IPathResolver fResolver;

        /// <summary>
        /// Each dictionary is locked separately, so a reader may briefly see some caches cleared
        /// and others not.
        /// </summary>
        private void AvatarsUpdated(IPlugin source)
        {
            lock (fImage)
                fImage.Clear();
            lock (fTransparentImage)
                fTransparentImage.Clear();
            lock (fIcon)
                fIcon.Clear();
        }

        private void MobileDevice_Hibernate(object sender, EventArgs e)
        {
            lock (fImage)
                fImage.Clear();
            lock (fTransparentImage)
                fTransparentImage.Clear();
            lock (fIcon)
                fIcon.Clear();
        }

        private void Dispose(Boolean disposing)
        {
            // Runs the same steps whether reached from Dispose or the finalizer.
            fLoader.Dispose();
            Container.Resolver.Resolve<IEventSource>().AvatarsUpdated -= AvatarsUpdated;
            MobileDevice.Hibernate -= MobileDevice_Hibernate;
        }

        #endregion
    }
}
