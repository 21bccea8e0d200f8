using System;

namespace Twaddle.UI
{
	/// <summary>
	/// Holds Database.Lock for the life of a using block. The lock is a Monitor, so a thread that
	/// already holds it may take it again.
	/// </summary>
	public class DatabaseLocker : IDisposable
	{
		public DatabaseLocker()
		{
			Database.Lock();
		}

		public void Dispose()
		{
			Database.Unlock();
		}
	}
}
