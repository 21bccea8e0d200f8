/*
 * Creates a dependency, using a resolver for the things it needs and a name.
 */
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
    public interface IDependencyBuilder<TDependency>
        where TDependency : IDependency
    {
        TDependency Build(IDependencyResolver resolver, string name);
    }
}
