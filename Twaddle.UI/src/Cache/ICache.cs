using System;

namespace Twaddle.UI.Cache
{
    /// <summary>
    /// Represents a caching system
    /// </summary>
    public interface ICache<K, V> where V : IEquatable<V>
    {
        /// <summary>
        /// Values must implement IEquatable&lt;V&gt;, so they can be compared by value.
        /// </summary>
        void Add(K key, V value);
        bool Contains(K key);
        V Fetch(K key);
    }
}
