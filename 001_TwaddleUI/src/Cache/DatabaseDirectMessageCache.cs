using System.Data;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// Direct message cache backed by the database; like DatabaseStatusCache, every call opens its
	/// own connection while holding a DatabaseLocker.
	/// </summary>
	public class DatabaseDirectMessageCache : ICache<long, IDirectMessage>
	{
		/// <summary>
		/// The Id column replaces on conflict, so adding a key twice overwrites the row.
		/// </summary>
		public void Add(long key, IDirectMessage value)
		{
			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					Database.ExecuteNonQuery(db,
					                         false,
					                         "insert into DirectMessage (Id, SentByUserId, RecipientUserId, Text, CreatedAt) "
					                         + "select @Key, @SentByUserId, @RecipientUserId, @Text, @CreatedAt",
					                         new Database.QueryParameter("@Key", key, DbType.Int64),
					                         new Database.QueryParameter("@SentByUserId", value.Sender.Id, DbType.Int64),
					                         new Database.QueryParameter("@RecipientUserId", value.Recipient.Id, DbType.Int64),
					                         new Database.QueryParameter("@Text", value.Text, DbType.String),
					                         new Database.QueryParameter("@CreatedAt", value.CreatedAt, DbType.DateTime));
				}
			}
		}

		public bool Contains(long key)
		{
			bool result = false;

			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					using (IDataReader reader = Database.ExecuteQuery(db, false, "select 'true' as Contains from DirectMessage where Id = @Key",
					                                                  new Database.QueryParameter("@Key", key, DbType.Int64)))
					{
						result = reader != null && reader.Read();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null when no DirectMessage row has this Id. Sender and recipient are read as ids
		/// only.
		/// </summary>
		public IDirectMessage Fetch(long key)
		{
			IDirectMessage result = null;

			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					using (IDataReader reader = Database.ExecuteQuery(db, false, "select * from DirectMessage where Id = @Key",
					                                                  new Database.QueryParameter("@Key", key, DbType.Int64)))
					{
						if (reader != null && reader.Read())
						{
							result = Twaddle.Common.Utilities.DirectMessage.FromReader(reader);
						}
					}
				}
			}

			return result;
		}
	}
}
