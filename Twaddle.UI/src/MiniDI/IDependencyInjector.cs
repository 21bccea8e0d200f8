/*
 * Registers a builder for a dependency type, either without a name or under a given name.
 */
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
    public interface IDependencyInjector
    {
        void Inject<TDependency>(IDependencyBuilder<TDependency> builder)
            where TDependency : IDependency;

        void Inject<TDependency>(IDependencyBuilder<TDependency> builder, string name)
            where TDependency : IDependency;
    }
}
