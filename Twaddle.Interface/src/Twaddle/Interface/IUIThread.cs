using System;

namespace Twaddle.Interface
{
	/// <summary>
	/// Runs a delegate on the user interface thread.
	/// </summary>
	public interface IUIThread : IDependency
	{
		void Execute(Delegate method, params object[] args);
	}
}
