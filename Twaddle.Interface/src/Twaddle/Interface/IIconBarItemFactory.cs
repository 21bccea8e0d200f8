/*
 * Builds icon bar items from disposable images and is resolved as a dependency.
 */
using Twaddle.Interface;

namespace Twaddle.Interface
{
    public interface IIconBarItemFactory : IDependency
    {
        IIconBarItem CreateItem(IDisposableImage image);
    }
}
