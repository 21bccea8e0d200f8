namespace Twaddle.Interface
{
	public interface ITaskPlugin : IPlugin
	{
		/// <summary>
		/// Used when no interval has been stored for the plugin.
		/// </summary>
		int DefaultInterval { get; }
		void Initialise(IDependencyResolver resolver);
		ITask InstantiateTask();
	}
}
