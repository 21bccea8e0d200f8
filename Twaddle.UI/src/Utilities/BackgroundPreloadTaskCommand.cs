using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Runs a view's preload task in the background; its result is what the view is handed when
	/// the preload completes.
	/// </summary>
	internal class BackgroundPreloadTaskCommand : ICommand<object>
	{
		private IPreloadTask fTask;

		public BackgroundPreloadTaskCommand(IPreloadTask task)
		{
			fTask = task;
		}

		public string Id
		{
			get { return string.Format("BackgroundPreloadTask_{0}", fTask.GetType().Name); }
		}

		public bool Perform(out object result)
		{
			result = fTask.Perform();
			return true;
		}

		public bool RequiresNetwork
		{
			get { return false; }
		}
	}
}
