using System;
using System.Data;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// A cache over one table keyed by Id. Like DatabaseStatusCache, every call opens its own
	/// connection while holding a DatabaseLocker.
	/// </summary>
	public abstract class DatabaseTableCache<V> : ICache<long, V> where V : IEquatable<V>
	{
		private string fTable;

		protected DatabaseTableCache(string table)
		{
			fTable = table;
		}

		public abstract void Add(long key, V value);

		/// <summary>
		/// Makes a value from the row the reader is on.
		/// </summary>
		protected abstract V FromReader(IDataReader reader);

		public bool Contains(long key)
		{
			bool result = false;
			Query("select 'true' as Contains", key, delegate(IDataReader reader) { result = true; });
			return result;
		}

		/// <summary>
		/// Returns the default value when no row has this Id.
		/// </summary>
		public V Fetch(long key)
		{
			V result = default(V);
			Query("select *", key, delegate(IDataReader reader) { result = FromReader(reader); });
			return result;
		}

		protected void Execute(string query, params IDbDataParameter[] parameters)
		{
			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					Database.ExecuteNonQuery(db, false, query, parameters);
				}
			}
		}

		private void Query(string select, long key, Action<IDataReader> found)
		{
			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					using (IDataReader reader = Database.ExecuteQuery(db, false, select + " from " + fTable + " where Id = @Key",
					                                                  new Database.QueryParameter("@Key", key, DbType.Int64)))
					{
						if (reader != null && reader.Read())
						{
							found(reader);
						}
					}
				}
			}
		}
	}
}
