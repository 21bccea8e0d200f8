/*
 * Wraps a task as a network-requiring command that runs the task and reports success with a
 * default result.
 */
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	internal class BackgroundTaskCommand<T> : ICommand<T>
	{
		private ITask fTask;

		public BackgroundTaskCommand(ITask task)
		{
			fTask = task;
		}

		public string Id
		{
			get
			{
				return string.Format("BackgroundTask_{0}", fTask.GetType().Name);
			}
		}

		public bool Perform(out T result)
		{
			fTask.Perform();
			result = default(T);
			return true;
		}

		public bool RequiresNetwork
		{
			get
			{
				return true;
			}
		}
	}
}
