namespace Twaddle.Interface
{
	/// <summary>
	/// Hands out registered dependencies, unnamed or by the name they were registered under.
	/// </summary>
	public interface IDependencyResolver
	{
		T Resolve<T>() where T : IDependency;
		T Resolve<T>(string name) where T : IDependency;
	}
}
