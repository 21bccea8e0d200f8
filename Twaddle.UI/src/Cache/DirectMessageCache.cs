/*
 * Offers one process-wide cache of direct messages keyed by id. Each call goes to a composite
 * built from an in-memory weak-reference cache and a database-backed cache, under a lock. The lock
 * is static, so it serialises calls across every instance, including any made with the public
 * constructor besides Instance.
 */
using System;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	public class DirectMessageCache : ICache<long, IDirectMessage>
	{
		private static object fLock = new object();
		private static DirectMessageCache fInstance = new DirectMessageCache();

		public static DirectMessageCache Instance
		{
			get
			{
				return fInstance;
			}
		}

		private ICache<long, IDirectMessage> fDatabaseCache;
		private ICache<long, IDirectMessage> fCache;

		public DirectMessageCache()
		{
			fDatabaseCache = new DatabaseDirectMessageCache();
			// The weak-reference cache is passed first and the database cache second; how lookups
			// and adds spread across the two is up to CompositeCache.
			fCache = new CompositeCache<long, IDirectMessage>(new WeakReferenceCache<long, IDirectMessage>(), fDatabaseCache);
		}

		#region ICache<Int64,IDirectMessage> Members

		public void Add(long key, IDirectMessage value)
		{
			lock(fLock)
			{
				fCache.Add(key, value);
			}
		}

		public bool Contains(long key)
		{
			bool result = false;
			lock (fLock)
			{
				result = fCache.Contains(key);
			}

			return result;
		}

		public IDirectMessage Fetch(long key)
		{
			IDirectMessage result = null;
			lock (fLock)
			{
				result = fCache.Fetch(key);
			}
			return result;
		}

		#endregion
	}
}
