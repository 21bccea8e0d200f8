namespace Twaddle.Interface
{
	/// <summary>
	/// Marks a type that the dependency container can hand out.
	/// </summary>
	public interface IDependency
	{
	}
}
