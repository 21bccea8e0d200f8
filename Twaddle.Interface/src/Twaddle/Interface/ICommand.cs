namespace Twaddle.Interface
{
	/// <summary>
	/// A unit of work run by the command queue; Perform reports success and hands back its result.
	/// </summary>
	public interface ICommand<T>
	{
		string Id { get; }
		bool Perform(out T result);
		bool RequiresNetwork { get; }
	}
}
