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
	/// A keyed cache.
	/// </summary>
	public interface ICache<K, V> : IDependency
	{
		V Fetch(K key);
		void Insert(K key, V value);
	}
}
