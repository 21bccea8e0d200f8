using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Runs a delegate as a queued command. The result is always default(T).
	/// </summary>
	internal class BackgroundDelegateCommand<T> : ICommand<T>
	{
		private AnonymousDelegate fDelegate;

		public BackgroundDelegateCommand(AnonymousDelegate body)
		{
			fDelegate = body;
		}

		public string Id
		{
			get { return string.Format("BackgroundDelegate_{0}", fDelegate.Method.Name); }
		}

		public bool Perform(out T result)
		{
			fDelegate();
			result = default(T);
			return true;
		}

		public bool RequiresNetwork
		{
			get { return false; }
		}
	}
}
