namespace Twaddle.UI.MiniDI
{
	/// <summary>
	/// Lets an object that is not itself an IDependency be registered and resolved.
	/// </summary>
	class DependencyWrapper<TDependency> : IDependencyWrapper<TDependency>
	{
		private TDependency fTarget;

		public DependencyWrapper(TDependency target)
		{
			fTarget = target;
		}

		public TDependency Target
		{
			get { return fTarget; }
		}
	}
}
