/*
 * Turns a delegate into an IDependencyBuilder, so a dependency can be registered with a lambda
 * instead of a builder class.
 */
using Twaddle.Interface;

namespace Twaddle.UI.MiniDI
{
	public class DelegateBuilder<TDependency> : IDependencyBuilder<TDependency> where TDependency : IDependency
	{
		public delegate TDependency BuildDelegate(IDependencyResolver resolver, string name);
		private BuildDelegate fBuilder;

		public DelegateBuilder(BuildDelegate builder)
		{
			fBuilder = builder;
		}

		#region IDependencyBuilder<TDependency> Members

		/// <summary>
		/// A null delegate given to the constructor only fails here, with a NullReferenceException.
		/// </summary>
		public TDependency Build(IDependencyResolver resolver, string name)
		{
			return fBuilder(resolver, name);
		}

		#endregion
	}

}
