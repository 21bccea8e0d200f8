/*
 * Loads image data from a file path or a byte array as a COM imaging-factory image, a managed
 * Bitmap or an Icon. Each path overload reads the whole file through ReadFile, which gives null
 * for a missing file, then passes the bytes to the matching byte-array overload; every byte-array
 * overload returns null for null data. The imaging factory belongs to the instance and is released
 * by Dispose or by the finalizer.
 */
using System;
using System.Drawing;
using System.IO;
using OpenNETCF.Drawing.Imaging;
using System.Runtime.InteropServices;
using OpenNETCF.Runtime.InteropServices.ComTypes;
using Twaddle.UI.Utilities;
using Twaddle.Interface;

namespace Twaddle.UI.Imaging
{
    public class ImageLoader : IDisposable
    {
        ~ImageLoader()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// Created with the loader and used by every TransparentImage call until it is released in
        /// Dispose.
        /// </summary>
        private ImagingFactory fImageFactory = new ImagingFactoryClass();

        public IDisposableImage TransparentImage(string path)
        {
            return this.TransparentImage(ImageLoader.ReadFile(path));
        }

        public IDisposableImage TransparentImage(byte[] data)
        {
            IDisposableImage image = null;
            // Null or empty data skips the factory and returns null.
            if ((data != null) && (data.Length > 0))
            {
                IImage unmanaged;
                MemoryStream stream = new MemoryStream(data);
                StreamOnFile comStream = new StreamOnFile(stream);
                this.fImageFactory.CreateImageFromStream(comStream, out unmanaged);
                // The memory stream and its COM wrapper are handed to DisposableImage rather than
                // disposed here, so they stay alive as long as the image that was created from
                // them.
                image = new DisposableImage(unmanaged, stream, comStream);
            }
            return image;
        }

        public Image Image(string path)
        {
            return this.Image(ImageLoader.ReadFile(path));
        }

        public System.Drawing.Image Image(byte[] data)
        {
            System.Drawing.Image image;
            if ((data != null) && (data.Length > 0))
            {
                using (MemoryStream stream = new MemoryStream(data, false))
                {
                    image = new Bitmap(stream);
                }
            }
            else
            {
                return null;
            }
            return image;
        }

        public Icon Icon(string path, int width, int height)
        {
            return this.Icon(ImageLoader.ReadFile(path), width, height);
        }

        public Icon Icon(byte[] data, int width, int height)
        {
            Icon icon = null;
            // Only null is screened here, so an empty array still goes on to the Icon constructor.
            if (data != null)
            {
                icon = new Icon(new MemoryStream(data), width, height);
            }
            return icon;
        }

        public static byte[] ReadFile(string path)
        {
            byte[] buffer = null;
            if (File.Exists(path))
            {
                // FileShare.ReadWrite lets the file be opened even while another handle has it
                // open for writing.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The buffer is sized to the whole file, so the file is read in one piece.
                    buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                }
            }
            return buffer;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The factory is released on both the explicit and the finalizer path, when it is a COM
            // object.
            if (Marshal.IsComObject(this.fImageFactory))
                Marshal.ReleaseComObject(this.fImageFactory);
        }
    }
}
