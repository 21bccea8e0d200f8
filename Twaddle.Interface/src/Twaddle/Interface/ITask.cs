namespace Twaddle.Interface
{
	public interface ITask
	{
		void Perform();
	}

	/// <summary>
	/// Loads a form control's data in the background; the result goes to PreloadCompleted.
	/// </summary>
	public interface IPreloadTask
	{
		object Perform();
	}
}
