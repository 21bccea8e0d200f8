using System;

namespace Twaddle.Interface
{
	public interface ILogger : IDependency
	{
		/// <summary>
		/// Opens a named block of messages that ends when the block is disposed.
		/// </summary>
		ILoggingBlock Block(string name);

		void WriteMessage(string message);
		void WriteMessage(string format, params object[] args);
		void WriteDebug(string message);
		void WriteDebug(string format, params object[] args);
		void WriteTrace(string message);
		void WriteTrace(string format, params object[] args);
		void WriteException(Exception ex);
		void WriteException(Exception ex, string message);
		void WriteException(Exception ex, string message, params object[] args);
	}

	public interface ILoggingBlock : IDisposable
	{
		void WriteMessage(string message);
		void WriteMessage(string format, params object[] args);
	}
}
