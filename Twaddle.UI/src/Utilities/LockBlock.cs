using System;
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	/// <summary>
	/// Holds an ILock for the life of a using block: Reset on entry, Set on leaving, so a Wait on
	/// the lock returns once the block is done.
	/// </summary>
	public class LockBlock : IDisposable
	{
		private ILock fLock;

		public LockBlock(ILock target)
		{
			fLock = target;
			fLock.Reset();
		}

		public void Dispose()
		{
			fLock.Set();
		}
	}
}
