/*
 * Caches values by key through weak references under one lock, so an entry lasts only while
 * something else holds the value. Fetch returns a live value. On a miss or a collected value, it
 * calls the miss delegate given at construction and stores any non-null result. The token and
 * batch overloads ignore their token and pass through to the plain methods.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.Cache
{
	public class WeakReferenceCache<K, V> : ICache<K, V>, Twaddle.Interface.ICache<K, V>
		where V : class, IEquatable<V>
	{
		/// <summary>
		/// A key can stay here after its value has been collected; Contains and Fetch then treat it
		/// as absent.
		/// </summary>
		private Dictionary<K, WeakReference<V>> fStore = new Dictionary<K, WeakReference<V>>();
		private object fLock = new object(); // this is a simple cache, so single lock
		private CacheMissFetchDelegate<K, V> fMissDelegate;

		public WeakReferenceCache()
			: this(ICacheMiss.NopMissDelegate<K, V>)
		{ }

		public WeakReferenceCache(CacheMissFetchDelegate<K, V> missDelegate)
		{
			fMissDelegate = missDelegate;
		}

		public void Add(K key, V value)
		{
			lock (fLock)
			{
				fStore[key] = new WeakReference<V>(value);
			}
		}

		public bool Contains(K key)
		{
			V val = default(V);
			lock (fLock)
			{
				WeakReference<V> weak = null;
				if (fStore.TryGetValue(key, out weak))
				{
					if (weak != null)
					{
						val = weak.Target;
					}
				}
			}
			// True only when an entry exists and its target is still non-null.
			return val != default(V);
		}

		public V Fetch(K key)
		{
			V result = default(V);
			WeakReference<V> weak = null;
			lock (fLock)
			{
				if (fStore.TryGetValue(key, out weak))
				{
					if ((weak != null) && (weak.Target != null))
					{
						result = weak.Target;
					}
				}
				if (result == default(V))
				{
					// cache miss, get fresh results
					result = fMissDelegate.Invoke(key);
					// The delegate runs while the lock is held, so other cache calls wait for it;
					// a null result is returned without being stored.
					if (result != default(V))
					{
						fStore[key] = new WeakReference<V>(result);
					}
				}
			}
			return result;
		}

		public void Insert(K key, V value)
		{
			this.Add(key, value);
		}

		public void Add(K key, V value, object token)
		{
			this.Add(key, value);
		}

		public bool Contains(K key, object token)
		{
			return this.Contains(key);
		}

		public V Fetch(K key, object token)
		{
			return this.Fetch(key);
		}

		public object BeginBatch()
		{
			return null;
		}

		public void AbortBatch(object token)
		{
			// no-op
		}

		public void EndBatch(object token)
		{
			// no-op
		}

		private static V DefaultMissDelegate(K key)
		{
			return default(V);
		}
	}
}
