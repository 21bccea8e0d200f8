using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// Holds every value it is given for the life of the program. A miss asks the fetch delegate
	/// and keeps what it returns.
	/// </summary>
	public class DictionaryCache<K, V> : Twaddle.Interface.ICache<K, V>
		where V : class
	{
		private Dictionary<K, V> fStore = new Dictionary<K, V>();
		private object fLock = new object();
		private CacheMissFetchDelegate<K, V> fMissDelegate;

		public DictionaryCache(CacheMissFetchDelegate<K, V> missDelegate)
		{
			fMissDelegate = missDelegate;
		}

		/// <summary>
		/// A null from the delegate is not kept, so the next Fetch of that key asks again.
		/// </summary>
		public V Fetch(K key)
		{
			V result = null;
			lock (fLock)
			{
				if (!fStore.TryGetValue(key, out result))
				{
					result = fMissDelegate(key);
					if (result != null)
					{
						fStore[key] = result;
					}
				}
			}
			return result;
		}

		public void Insert(K key, V value)
		{
			lock (fLock)
			{
				fStore[key] = value;
			}
		}
	}
}
