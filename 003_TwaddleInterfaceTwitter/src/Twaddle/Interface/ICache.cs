namespace Twaddle.Interface
{
	public delegate V CacheMissFetchDelegate<K, V>(K key);

	/// <summary>
	/// Holds the miss delegate used when a cache has nothing to fetch from.
	/// </summary>
	public static class ICacheMiss
	{
		public static V NopMissDelegate<K, V>(K key)
		{
			return default(V);
		}
	}

	/// <summary>
	/// A keyed cache. The token overloads work inside a batch opened by BeginBatch.
	/// </summary>
	public interface ICache<K, V> : IDependency
	{
		void Add(K key, V value);
		bool Contains(K key);
		V Fetch(K key);
		void Insert(K key, V value);

		void Add(K key, V value, object token);
		bool Contains(K key, object token);
		V Fetch(K key, object token);

		object BeginBatch();
		void AbortBatch(object token);
		void EndBatch(object token);
	}
}
