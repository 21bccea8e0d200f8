/*
 * Wraps another builder so that each name is built only once. Later calls with the same name
 * return the cached instance and ignore the resolver they pass.
 */
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
    public class SingletonBuilder<TDependency> : IDependencyBuilder<TDependency>
        where TDependency : IDependency
    {
        private Dictionary<string, TDependency> fInstances = new Dictionary<string, TDependency>();
        private IDependencyBuilder<TDependency> fBuilder;

        public SingletonBuilder(IDependencyBuilder<TDependency> builder)
        {
            fBuilder = builder;
        }

        public TDependency Build(IDependencyResolver resolver, string name)
        {
            TDependency instance = default(TDependency);

            // The lookup and the build happen under one lock, so two threads asking for the same
            // name build it once. A null name throws from the dictionary.
            lock (fInstances)
                if (!fInstances.TryGetValue(name, out instance))
                {
                    instance = this.fBuilder.Build(resolver, name);
                    fInstances[name] = instance;
                }

            return instance;
        }
    }
}
