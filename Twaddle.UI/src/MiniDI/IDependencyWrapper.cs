/*
 * A dependency that exposes the object it wraps as Target.
 */
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
    interface IDependencyWrapper<TDependency> : IDependency
    {
        TDependency Target { get; }
    }
}
