/*
 * Declares the three callback shapes a queued command can report through, each typed by the
 * command's result type and the caller's own data type, and the queue overloads that take them.
 */
using System;

namespace Twaddle.Interface
{
	public delegate void SuccessDelegate<TResult, TData>(ICommand<TResult> command, TData data, TResult result);
	public delegate void FailDelegate<TResult, TData>(ICommand<TResult> command, TData data);
	public delegate void ExceptionDelegate<TResult, TData>(ICommand<TResult> command, TData data, Exception ex);

	/// <summary>
	/// Runs commands in the background; data is passed back unchanged to whichever callback fires.
	/// </summary>
	public interface ICommandQueue : IDependency
	{
		void Queue<TResult>(ICommand<TResult> command);
		void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success, FailDelegate<TResult, TData> fail, ExceptionDelegate<TResult, TData> exception);
		/// <summary>
		/// Takes only a success callback; no fail or exception callback is passed with this
		/// overload.
		/// </summary>
		void Queue<TResult, TData>(ICommand<TResult> command, TData data, SuccessDelegate<TResult, TData> success);
	}
}
