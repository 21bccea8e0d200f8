/*
 * Exposes the static CommandQueue.Manager through the ICommandQueue interface, so code can take
 * the queue as a resolved dependency. Each Queue overload passes its command, data and callbacks
 * through unchanged. The nested builder lets the MiniDI container create it.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.CommandQueue
{
	public class Bridge : ICommandQueue
	{
		#region ICommandQueue Members

		public void Queue<TResult>(ICommand<TResult> command)
		{
			CommandQueue.Manager.Queue(command);
		}

		public void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success, FailDelegate<TResult, TData> fail, ExceptionDelegate<TResult, TData> exception)
		{
			CommandQueue.Manager.Queue(command, data, success, fail, exception);
		}

		public void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success)
		{
			CommandQueue.Manager.Queue(command, data, success);
		}

		public void Queue<TResult, TData>(ICommand<TResult> command, TData data, FailDelegate<TResult, TData> fail)
		{
			CommandQueue.Manager.Queue(command, data, fail);
		}

		#endregion

		/// <summary>
		/// Returns a fresh builder on each read; builders hold no state, so callers may keep or
		/// discard them.
		/// </summary>
		public static IDependencyBuilder<ICommandQueue> Builder
		{
			get
			{
				return new DependencyBuilder();
			}
		}

		#region DependencyBuilder

		private class DependencyBuilder : IDependencyBuilder<ICommandQueue>
		{
			#region IDependencyBuilder<ICommandQueue> Members

			/// <summary>
			/// Ignores the resolver and the name. Each call makes a new Bridge, which is harmless
			/// because every Bridge forwards to the same Manager.
			/// </summary>
			public ICommandQueue Build(IDependencyResolver resolver, string name)
			{
				return new Bridge();
			}

			#endregion
		}

		#endregion
	}

}
