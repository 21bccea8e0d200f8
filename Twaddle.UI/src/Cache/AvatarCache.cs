/*
 * Keeps user avatars as files named by the numeric user id in an AvatarCache folder under the
 * application path, plus a short in-memory list of decoded Bitmaps ordered roughly by recent use.
 * Avatar(id, data) stores incoming image bytes and shrinks them to a 48x48 JPEG when they are too
 * large. Avatar(id) loads the file into the list, which is trimmed back to twenty entries on a
 * thread-pool worker or when the device raises Hibernate. The default avatar and the images from
 * the Content folder are held through weak references and reloaded once collected. All of this
 * state sits on one singleton guarded by a single static lock, and AvatarRepository offers the
 * same operations through IAvatarRepository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using ImagingFactory = OpenNETCF.Drawing.Imaging.ImagingFactoryClass;
using OpenNETCF.Drawing.Imaging;
using OpenNETCF.Diagnostics;
using System.Drawing.Imaging;
using OpenNETCF.WindowsCE.Diagnostics;
using Microsoft.WindowsCE.Forms;
using System.Threading;
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Cache
{
    public class AvatarCache
    {
        // Instance variables
        private static object fLock = new object();
        private ImagingFactory fImageFactory = new ImagingFactoryClass();
        /// <summary>
        /// Weak, so the default bitmap can be collected while unused; Default() rebuilds it when
        /// Target is null.
        /// </summary>
        private WeakReference<Bitmap> fDefaultImage;
        /// <summary>
        /// Newly loaded and promoted avatars go to index 0, so entries at index kMaxImagesCached
        /// and beyond are the ones RemoveExcessItems disposes.
        /// </summary>
        private List<AvatarCacheInfo> fImage = new List<AvatarCacheInfo>();
        /// <summary>
        /// Keyed by the file name relative to the Content folder, as passed to AttributeImage.
        /// </summary>
        private Dictionary<string, WeakReference<IImage>> fAttributeImage = new Dictionary<string, WeakReference<IImage>>();
        /// <summary>
        /// True while a pruning work item is queued, so a burst of loads queues at most one;
        /// RemoveExcessItems clears it under the lock.
        /// </summary>
        private bool fRemovePending = false;

        // Constants
        private const string kCacheDir = "AvatarCache";
        private const string kAttributeDir = "Content";
        private const string kDefaultAvatar = @"Content/default_profile.png";

        private const int kMaxAvatarHeight = 48;
        private const int kMaxAvatarWidth = 48;
        private const int kMaxImagesCached = 20;
        /// <summary>
        /// A hit at index 16 or later is moved to the front, while hits at 0 to 15 stay put, so the
        /// list is only reordered when an item drifts toward the pruning point.
        /// </summary>
        private const int kImageReInsertThreshold = 15;

        // Singleton
        private static AvatarCache fInstance = new AvatarCache();

        /// <summary>
        /// Pairs a user id with its decoded bitmap; disposing the pair disposes the bitmap.
        /// </summary>
        private class AvatarCacheInfo : IDisposable
        {
            private long fKey;
            private Bitmap fItem;

            public AvatarCacheInfo(long key, Bitmap item)
            {
                fKey = key;
                fItem = item;
            }

            public long Key
            {
                get { return fKey; }
            }

            public Bitmap Item
            {
                get { return fItem; }
            }

            #region IDisposable Members

            public void Dispose()
            {
                fItem.Dispose();
            }

            #endregion
        }

        /// <summary>
        /// Holds the id so that Match can be handed to List.Find as the predicate.
        /// </summary>
        private class AvatarCacheInfoPredicate
        {
            private long fKey; 

            public AvatarCacheInfoPredicate(long key)
            {
                fKey = key;
            }

            public bool Match(AvatarCacheInfo match)
            {
                return match.Key == fKey;
            }
        }

        /// <summary>
        /// Forwards every call to the static cache methods; PathForUser always asks for the
        /// default-avatar fallback.
        /// </summary>
        public class AvatarRepository : IAvatarRepository, IDependency
        {
            #region IAvatarRepository Members

            public Bitmap ForUser(Twaddle.Interface.Twitter.IUser user)
            {
                return AvatarCache.Avatar(user.Id);
            }

            public Bitmap ForUser(long userId)
            {
                return AvatarCache.Avatar(userId);
            }

            public string PathForUser(Twaddle.Interface.Twitter.IUser user)
            {
                return AvatarCache.PathFor(user.Id, true);
            }

            public string PathForUser(long userId)
            {
                return AvatarCache.PathFor(userId, true);
            }

            public bool Exists(Twaddle.Interface.Twitter.IUser user)
            {
                return AvatarCache.Exists(user.Id);
            }

            public bool Exists(long userId)
            {
                return AvatarCache.Exists(userId);
            }

            public void Store(Twaddle.Interface.Twitter.IUser user, byte[] data)
            {
                AvatarCache.Avatar(user.Id, data);
            }

            public void Store(long userId, byte[] data)
            {
                AvatarCache.Avatar(userId, data);
            }

            #endregion
        }

        /// <summary>
        /// Ignores the resolver and name and returns a new adapter on each call.
        /// </summary>
        private class DependencyBuilder : IDependencyBuilder<IAvatarRepository>
        {
            #region IDependencyBuilder<IAvatarRepository> Members

            public IAvatarRepository Build(IDependencyResolver resolver, string name)
            {
                return new AvatarRepository();
            }

            #endregion
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, keeps the runtime from running field
        /// initializers early, so fInstance, with its folder creation and event hookup, is made on
        /// first use of the type.
        /// </summary>
        static AvatarCache()
        {
        }

        private AvatarCache()
        {
            // Creates the cache folder up front so that Avatar(id, data) has somewhere to write.
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(Constants.Application.Path, kCacheDir)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Constants.Application.Path, kCacheDir));
            }

            // Lets the system's Hibernate notification trim the in-memory bitmap list.
            MobileDevice.Hibernate += new EventHandler(MobileDevice_Hibernate);
        }

        public static IDependencyBuilder<IAvatarRepository> Builder
        {
            get { return new DependencyBuilder(); }
        }

        /// <summary>
        /// Only checks that the file exists, so an empty file counts here, unlike in PathFor.
        /// </summary>
        public static bool Exists(long id)
        {
            return System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.Combine(Constants.Application.Path, kCacheDir), string.Format("{0}", id)));
        }

        /// <summary>
        /// Returns null when the id is in neither the list nor the cache folder.
        /// </summary>
        public static Bitmap Avatar(long id)
        {
            Bitmap result = null;

            lock (fLock)
            {
                AvatarCacheInfoPredicate pred = new AvatarCacheInfoPredicate(id);
                AvatarCacheInfo info = fInstance.fImage.Find(pred.Match);
                if (info == null)
                {
                    string filename = System.IO.Path.Combine(System.IO.Path.Combine(Constants.Application.Path, kCacheDir), string.Format("{0}", id));
                    if (System.IO.File.Exists(filename))
                    {
                        info = new AvatarCacheInfo(id, new Bitmap(filename));

                        // Prune old items, if any.
                        if (fInstance.fImage.Count > kMaxImagesCached && !fInstance.fRemovePending)
                        {
                            fInstance.fRemovePending = true;
                            ThreadPool.QueueUserWorkItem(delegate(object ignore)
                            {
                                fInstance.RemoveExcessItems();
                            });
                        }

                        fInstance.fImage.Insert(0, info);
                        result = info.Item;
                    }
                }
                else
                {
                    int index = fInstance.fImage.IndexOf(info);
                    // Example: a hit at index 17 is removed and reinserted at 0, shifting entries
                    // 0 to 16 down by one.
                    if (index > kImageReInsertThreshold)
                    {
                        fInstance.fImage.RemoveAt(index);
                        fInstance.fImage.Insert(0, info);
                    }
                    result = info.Item;
                }
            }
            return result;
        }

        public static string PathFor(long id)
        {
            return PathFor(id, false);
        }

        public static string PathFor(long id, bool useDefault)
        {
            string filename = System.IO.Path.Combine(System.IO.Path.Combine(Constants.Application.Path, kCacheDir), string.Format("{0}", id));
            // A missing or zero-length file counts as no avatar; useDefault then picks between the
            // bundled default image path and an empty string.
            if (!System.IO.File.Exists(filename) || new FileInfo(filename).Length == 0)
            {
                if (useDefault)
                {
                    filename = System.IO.Path.Combine(Constants.Application.Path, kDefaultAvatar);
                }
                else
                {
                    filename = string.Empty;
                }
            }
            return filename;
        }

        public static Bitmap Default()
        {
            Bitmap bitmap = null;

            lock (fLock)
            {
                // Rebuilt both when it was never made and when the earlier bitmap was collected.
                if (fInstance.fDefaultImage == null || fInstance.fDefaultImage.Target == null)
                {
                    fInstance.fDefaultImage = new WeakReference<Bitmap>(new Bitmap(System.IO.Path.Combine(Constants.Application.Path, kDefaultAvatar)));
                }

                bitmap = fInstance.fDefaultImage.Target;
            }

            return bitmap;
        }

        /// <summary>
        /// Decodes the bytes first to learn the image size; either branch replaces any earlier file
        /// for this id.
        /// </summary>
        public static void Avatar(long id, byte[] data)
        {
            lock (fLock)
            {
                bool saveImage = true;

                string filename = System.IO.Path.Combine(System.IO.Path.Combine(Constants.Application.Path, kCacheDir), string.Format("{0}", id));
                try
                {
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        using (Bitmap picture = new Bitmap(stream))
                        {
                            // Example: a 73x73 picture is stretched into a 48x48 24-bit bitmap and
                            // saved as JPEG, while a 32x32 one keeps its original bytes.
                            if (picture.Height > kMaxAvatarHeight || picture.Width > kMaxAvatarWidth)
                            {
                                using (Bitmap smallBitmap = new Bitmap(kMaxAvatarWidth, kMaxAvatarHeight, PixelFormat.Format24bppRgb))
                                {
                                    using (Graphics graphics = Graphics.FromImage(smallBitmap))
                                    {
                                        graphics.DrawImage(picture, new Rectangle(0, 0, kMaxAvatarWidth, kMaxAvatarHeight), new Rectangle(0, 0, picture.Width, picture.Height), GraphicsUnit.Pixel);
                                        smallBitmap.Save(filename, ImageFormat.Jpeg);
                                    }
                                }

                                // The resized file is already written, so the raw bytes must not
                                // overwrite it.
                                saveImage = false;
                            }
                            else
                            {
                                saveImage = true;
                            }
                        }
                    }
                }
                catch
                {
                    // Bytes that cannot be decoded, or a resized save that fails, leave the file
                    // untouched and raise nothing to the caller.
                    saveImage = false;
                }

                if (saveImage)
                {
                    // FileMode.Create truncates any earlier file, so a shorter new image leaves no
                    // trailing old bytes.
                    using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        stream.Write(data, 0, data.Length);
                        stream.Flush();
                        stream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty id, or when the file is not in the Content folder.
        /// </summary>
        public static IImage AttributeImage(string id)
        {
            IImage image = null;
            if (!string.IsNullOrEmpty(id))
            {
                lock (fLock)
                {
                    WeakReference<IImage> weakRef = null;
                    fInstance.fAttributeImage.TryGetValue(id, out weakRef);
                    if (weakRef == null || weakRef.Target == null)
                    {
                        string filename = System.IO.Path.Combine(System.IO.Path.Combine(Constants.Application.Path, kAttributeDir), id);
                        if (System.IO.File.Exists(filename))
                        {
                            // Decoded through the imaging factory and cached only weakly, so a
                            // later call may decode the file again.
                            fInstance.fImageFactory.CreateImageFromFile(filename, out image);
                            weakRef = new WeakReference<IImage>(image);
                            fInstance.fAttributeImage[id] = weakRef;
                        }
                    }
                    else
                    {
                        image = weakRef.Target;
                    }
                }
            }

            return image;
        }

        /// <summary>
        /// Gives the same adapter as Builder to callers that do not go through the dependency
        /// container.
        /// </summary>
        public static IAvatarRepository Bridge()
        {
            return new AvatarRepository();
        }

        private void MobileDevice_Hibernate(object sender, EventArgs e)
        {
            Trace2.WriteLine("AvatarCache::MobileDevice_Hibernate fired");
            RemoveExcessItems();
        }

        private void RemoveExcessItems()
        {
            lock (fLock)
            {
                // Keeps the first kMaxImagesCached entries and disposes each dropped bitmap before
                // removing it from the list.
                while (fImage.Count > kMaxImagesCached)
                {
                    AvatarCacheInfo info = fImage[kMaxImagesCached];
                    info.Dispose();
                    fImage.RemoveAt(kMaxImagesCached);
                }
                fInstance.fRemovePending = false;
            }
        }

    }
}
