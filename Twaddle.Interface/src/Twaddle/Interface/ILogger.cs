/*
 * Logs plain or formatted messages and exceptions. ILoggingBlock is disposable, so a using block
 * can scope it.
 */
using System;

namespace Twaddle.Interface
{
	public interface ILogger : IDependency
	{
		void WriteMessage(string message);
		void WriteMessage(string format, params object[] args);
		void WriteException(Exception ex, string message);
		void WriteException(Exception ex, string message, params object[] args);
	}

	public interface ILoggingBlock : IDisposable
	{
	}
}
