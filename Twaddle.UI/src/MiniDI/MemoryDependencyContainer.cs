using System;
using System.Collections.Generic;
using Twaddle.UI.MiniDI;
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
    /// <summary>
    /// Keeps registrations in a list in memory. Each resolve calls the stored builder again to
    /// produce the instance.
    /// </summary>
    public class MemoryDependencyContainer :
        IDependencyInjector, IDependencyResolver
    {
        #region Variable Declarations
        
        private List<DependencyInfo> fDependencyInfo = 
            new List<DependencyInfo>();
        private List<DependencyInfo> fInherited = 
            new List<DependencyInfo>();
        
        #endregion
        
        #region Class Methods
        
        /// <summary>
        /// The unnamed overloads register and look up under String.Empty, so a named registration
        /// is never found through them.
        /// </summary>
        public TDependency Resolve<TDependency>()
            where TDependency :
                IDependency
        {
            // invoke on what it appears our user wants
            return Resolve<TDependency>(String.Empty);
        }
        
        public TDependency Resolve<TDependency>(String name)
            where TDependency :
                IDependency
        {
            // allocate a predicate
            DependencyInfoPredicate predicate =
                new DependencyInfoPredicate(typeof(TDependency), name);

            // find a dependency that has this information
            DependencyInfo info = fDependencyInfo.Find(
                new Predicate<DependencyInfo>(
                    predicate.Match));
                    
            // if our dependency resolution failed, throw
            if (info == null)
            {
                // No registration matches both the type and the name.
                throw new DependencyResolutionException();
            }
            
            // now we know we have the requested object, so request that requested object
            // build a new instance of what's been asked for and then cast it on the way out
            return (TDependency)info.Create<TDependency>(this);
        }
        
        public void Inject<TDependency>(IDependencyBuilder<TDependency> builder) 
            where TDependency :
                IDependency
        {
            // invoke with empty string on what they want
            Inject<TDependency>(builder, String.Empty);
        }
        
        public void Inject<TDependency>(IDependencyBuilder<TDependency> builder, string name)
            where TDependency :
                IDependency
        {
            // build our dependency information
            DependencyInfo info = 
                new DependencyInfo(typeof(TDependency), name);
                
            // a clone's own registration replaces the one it inherited
            if (fInherited.Remove(info))
                fDependencyInfo.Remove(info);

            // make sure that we don't already have this dependency
            if (fDependencyInfo.Contains(info))
            {
                // dependency already exists!
                throw new DependencyInjectionException();
            }

            info.Builder<TDependency>(builder);
            
            // for memory containers, this is wall.  we store this and go.
            fDependencyInfo.Add(info);
        }

        /// <summary>
        /// Clones share the same DependencyInfo objects as the source. Injecting into a clone
        /// afterwards does not affect the source's list, and replaces what the clone inherited.
        /// </summary>
        public object Clone()
        {
            return new MemoryDependencyContainer(this);
        }

        #endregion

        #region Class Construction
        
        public MemoryDependencyContainer()
        {
        }
        
        #endregion
        
        #region Private

        private MemoryDependencyContainer(MemoryDependencyContainer source)
        {
            foreach (DependencyInfo info in source.fDependencyInfo)
            {
                fDependencyInfo.Add(info);
            }
            fInherited.AddRange(fDependencyInfo);
        }

        private class DependencyInfoPredicate
        {
            private Type fType;
            private string fName;
            
            public DependencyInfoPredicate(Type type, string name)
            {
                fType = type;
                fName = name;
            }
            
            public bool Match(DependencyInfo potential)
            {
                // Relies on DependencyInfo.Equals accepting both a Type and a string; the entry
                // must match both.
                return potential.Equals(fType) && potential.Equals(fName);
            }
        }

        #endregion
    }
}
