using System;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// Caches in tiers, fastest first. Add writes to every tier; Fetch takes the value from the
	/// first tier that has it and copies it into the tiers before that one.
	/// </summary>
	public class CompositeCache<K, V> : ICache<K, V> where V : IEquatable<V>
	{
		private ICache<K, V>[] fCaches;

		public CompositeCache(params ICache<K, V>[] caches)
		{
			fCaches = caches;
		}

		public void Add(K key, V value)
		{
			foreach (ICache<K, V> cache in fCaches)
			{
				cache.Add(key, value);
			}
		}

		public bool Contains(K key)
		{
			foreach (ICache<K, V> cache in fCaches)
			{
				if (cache.Contains(key))
					return true;
			}

			return false;
		}

		public V Fetch(K key)
		{
			for (int i = 0; i < fCaches.Length; i++)
			{
				V value = fCaches[i].Fetch(key);
				if (value != null)
				{
					for (int j = 0; j < i; j++)
					{
						fCaches[j].Add(key, value);
					}

					return value;
				}
			}

			return default(V);
		}
	}
}
