/*
 * Builds a singleton image factory over the resolved path resolver. When the name
 * DefaultAvatarWhenNotFound is asked for, that factory is wrapped in a default icon factory.
 */
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Imaging
{
    class ImageFactoryBuilder : IDependencyBuilder<IImageFactory>
    {
        #region IDependencyBuilder<IImageFactory> Members

        public IImageFactory Build(IDependencyResolver resolver, string name)
        {
            IImageFactory factory = new SingletonImageFactory(
                    resolver.Resolve<IPathResolver>()
                );

            if (!string.IsNullOrEmpty(name))
            {
                // Any other name, including null or empty, returns the unwrapped factory.
                if (name == "DefaultAvatarWhenNotFound")
                {
                    factory = new DefaultIconImageFactory(factory);
                }
            }

            return factory;
        }

        #endregion
    }
}
