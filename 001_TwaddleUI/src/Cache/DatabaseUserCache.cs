using System;
using System.Data;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// User cache backed by the database; like DatabaseStatusCache, every call opens its own
	/// connection while holding a DatabaseLocker.
	/// </summary>
	public class DatabaseUserCache : ICache<long, IUser>
	{
		/// <summary>
		/// Inserts the user when the key is absent and updates the row otherwise, so the row's
		/// LastStatusId is kept.
		/// </summary>
		public void Add(long key, IUser value)
		{
			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					string query = string.Empty;

					if (!Contains(key))
					{
						query = "insert into User "
						      + "(Id, Name, ScreenName, Location, Description, ProfileImageURL, URL, Protected, Followers, Friends, "
						      + "CreatedAt, Favourites, UTCOffset, Statuses, Notifications, Following, GeoEnabled, Verified, Language, ContributorsEnabled"
						      + ") select "
						      + "@Key, @Name, @ScreenName, @Location, @Description, @ProfileImageURL, @URL, @Protected, @Followers, @Friends, "
						      + "@CreatedAt, @Favourites, @UTCOffset, @Statuses, @Notifications, @Following, @GeoEnabled, @Verified, @Language, @ContributorsEnabled";
					}
					else
					{
						query = "update User set "
						      + "Name = @Name, ScreenName = @ScreenName, Location = @Location, Description = @Description, "
						      + "ProfileImageURL = @ProfileImageURL, URL = @URL, Protected = @Protected, Followers = @Followers, "
						      + "Friends = @Friends, CreatedAt = @CreatedAt, Favourites = @Favourites, UTCOffset = @UTCOffset, "
						      + "Statuses = @Statuses, Notifications = @Notifications, Following = @Following, GeoEnabled = @GeoEnabled, "
						      + "Verified = @Verified, Language = @Language, ContributorsEnabled = @ContributorsEnabled"
						      + " where Id = @Key";
					}

					Database.ExecuteNonQuery(db,
					                         false,
					                         query,
					                         new Database.QueryParameter("@Key", key, DbType.Int64),
					                         new Database.QueryParameter("@Name", value.Name, DbType.String),
					                         new Database.QueryParameter("@ScreenName", value.ScreenName, DbType.String),
					                         new Database.QueryParameter("@Location", value.Location, DbType.String),
					                         new Database.QueryParameter("@Description", value.Description, DbType.String),
					                         new Database.QueryParameter("@ProfileImageURL", Convert.ToString(value.ProfileImageURL), DbType.String),
					                         new Database.QueryParameter("@URL", Convert.ToString(value.Uri), DbType.String),
					                         new Database.QueryParameter("@Protected", value.Protected, DbType.Boolean),
					                         new Database.QueryParameter("@Followers", value.Followers, DbType.Int32),
					                         new Database.QueryParameter("@Friends", value.Friends, DbType.Int32),
					                         new Database.QueryParameter("@CreatedAt", value.CreatedAt, DbType.DateTime),
					                         new Database.QueryParameter("@Favourites", value.Favourites, DbType.Int32),
					                         new Database.QueryParameter("@UTCOffset", value.UTCOffset, DbType.Int32),
					                         new Database.QueryParameter("@Statuses", value.StatusCount, DbType.Int32),
					                         new Database.QueryParameter("@Notifications", value.Notifications, DbType.Boolean),
					                         new Database.QueryParameter("@Following", value.Following, DbType.Boolean),
					                         new Database.QueryParameter("@GeoEnabled", value.GeoEnabled, DbType.Boolean),
					                         new Database.QueryParameter("@Verified", value.Verified, DbType.Boolean),
					                         new Database.QueryParameter("@Language", value.Language, DbType.String),
					                         new Database.QueryParameter("@ContributorsEnabled", value.ContributorsEnabled, DbType.Boolean));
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
					using (IDataReader reader = Database.ExecuteQuery(db, false, "select 'true' as Contains from User where Id = @Key",
					                                                  new Database.QueryParameter("@Key", key, DbType.Int64)))
					{
						result = reader != null && reader.Read();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null when no User row has this Id.
		/// </summary>
		public IUser Fetch(long key)
		{
			IUser result = null;

			using (DatabaseLocker locker = new DatabaseLocker())
			{
				using (IDbConnection db = Database.Connection())
				{
					using (IDataReader reader = Database.ExecuteQuery(db, false, "select * from User where Id = @Key",
					                                                  new Database.QueryParameter("@Key", key, DbType.Int64)))
					{
						if (reader != null && reader.Read())
						{
							result = Twaddle.Common.Utilities.User.FromReader(reader);
						}
					}
				}
			}

			return result;
		}
	}
}
