/*
 * Builds icon bar items from the dependency resolver given to its constructor, using a placeholder
 * "unknown" icon when no image is supplied.
 */
using Twaddle.Interface;

using ImagingFactory = OpenNETCF.Drawing.Imaging.ImagingFactoryClass;
using OpenNETCF.Drawing.Imaging;
using OpenNETCF.Diagnostics;
using System.Drawing.Imaging;
using OpenNETCF.WindowsCE.Diagnostics;
using Microsoft.WindowsCE.Forms;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Controls;

namespace Twaddle.UI.Utilities
{
    public class IconBarItemFactory : IIconBarItemFactory, IDependency
    {
        private IDependencyResolver fResolver;

        public IconBarItemFactory(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        #region IIconBarItemFactory Members

        public IIconBarItem CreateItem(IDisposableImage image)
        {
            if (image == null)
            {
                // The image factory is resolved on each call and disposed once the placeholder
                // image is created, and that image is then handed to the new IconBarItem.
                using (IImageFactory factory = fResolver.Resolve<IImageFactory>())
                {
                    image = factory.TransparentImage("IconBar\\unknownicon.png", PathBase.ApplicationWorkingDirectory);
                }
            }
            return new IconBarItem(fResolver, image);
        }

        #endregion

    }
}
