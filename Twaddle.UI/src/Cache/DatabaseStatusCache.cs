/*
 * Stores Twitter statuses in the local database, keyed by status id, behind the ICache<long,
 * IStatus> interface. Add calls Contains to choose between an insert and an update, then writes
 * one Status row from the IStatus fields. Fetch reads a Status row joined to its poster's User row
 * and rebuilds a Status object, attaching the user only when the cache was built as deep. Every
 * method creates a DatabaseLocker and opens its own connection for the length of the call, so
 * Add's Contains check runs while Add's own locker is still held.
 */
using System;
using System.Data;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
    public class DatabaseStatusCache : ICache<long, IStatus>
    {
        /// <summary>
        /// When true, Fetch also rebuilds the posting user from the joined User columns and
        /// attaches it to the result; when false, Fetch sets no user.
        /// </summary>
        private bool fDeep;

        /// <summary>
        /// Defaults to a shallow cache, so fetched statuses come back without their user.
        /// </summary>
        public DatabaseStatusCache()
            : this(false)
        {
        }

        public DatabaseStatusCache(bool deep)
        {
            fDeep = deep;
        }

        public void Add(long key, IStatus value)
        {
            // This locker stays in scope for the whole method, so the Contains call below creates
            // its own DatabaseLocker while this one is still held.
            using (DatabaseLocker locker = new DatabaseLocker())
            {
                using (IDbConnection db = Database.Connection())
                {
                    string query = string.Empty;
                    Database.QueryParameter posterParameter = null;

                    // Any exception while reading value.User.Id, such as a status whose User is
                    // null, is swallowed, and the poster is stored as NULL instead of the whole
                    // write failing.
                    try
                    {
                        posterParameter = new Database.QueryParameter("@PostedByUserId", value.User.Id, DbType.Int64);
                    }
                    catch
                    {
                        posterParameter = new Database.QueryParameter("@PostedByUserId", DBNull.Value, DbType.Int64);
                    }

                    // The same parameter set below serves both statements: a key not yet stored
                    // gets an insert, and an existing key has every column but Id overwritten.
                    if (!Contains(key))
                    {
                        // The insert ... select form with no from clause yields one row built from
                        // the parameters. Latitude, Longitude and Place are not written here,
                        // although Fetch reads them.
                        query = "insert into Status "
                              + "("
                              + "		Id, "
                              + "		PostedByUserId, "
                              + "		CreatedAt, "
                              + "		Text, "
                              + "		Source, "
                              + "		Truncated, "
                              + "		InReplyToStatusId, "
                              + "		InReplyToUserId, "
                              + "		Favourite"
                              + ") select"
                              + "	@Key, "
                              + "	@PostedByUserId, "
                              + "	@CreatedAt, "
                              + "	@Text, "
                              + "	@Source, "
                              + "	@Truncated, "
                              + "	@InReplyToStatusId, "
                              + "	@InReplyToUserId, "
                              + "	@Favourite";
                    }
                    else
                    {
                        // An update leaves Latitude, Longitude and Place as they were.
                        query = "update Status set"
                              + "       PostedByUserId = @PostedByUserId, "
                              + "       CreatedAt = @CreatedAt, "
                              + "       Text = @Text, "
                              + "       Source = @Source, "
                              + "       Truncated = @Truncated, "
                              + "       InReplyToStatusId = @InReplyToStatusId, "
                              + "       InReplyToUserId = @InReplyToUserId, "
                              + "       Favourite = @Favourite"
                              + " where  Id = @Key";
                    }

                    // @Key comes from the cache key rather than from the status object, so the Id
                    // column always equals the key the row was added under.
                    Database.ExecuteNonQuery(db,
                                             false,
                                             query,
                                             new Database.QueryParameter("@Key", key, DbType.Int64),
                                             posterParameter,
                                             new Database.QueryParameter("@CreatedAt", value.CreatedAt, DbType.DateTime),
                                             new Database.QueryParameter("@Text", value.Text, DbType.String),
                                             new Database.QueryParameter("@Source", value.Source, DbType.String),
                                             new Database.QueryParameter("@Truncated", value.Truncated, DbType.Boolean),
                                             new Database.QueryParameter("@InReplyToStatusId", value.InReplyToStatusId, DbType.Int64),
                                             new Database.QueryParameter("@InReplyToUserId", value.InReplyToUserId, DbType.Int64),
                                             new Database.QueryParameter("@Favourite", value.Favourited, DbType.Boolean));

                }
            }
        }

        /// <summary>
        /// Returns true only when a Status row with this Id exists. The query selects the literal
        /// 'true' for each matching row, so when no row matches, result stays false.
        /// </summary>
        public bool Contains(long key)
        {
            bool result = false;

            using (DatabaseLocker locker = new DatabaseLocker())
            {
                using (IDbConnection db = Database.Connection())
                {
                    IDataReader reader = Database.ExecuteQuery(db,
                                                               false,
                                                               "select" +
                                                               "	'true' as Contains" +
                                                               " from" +
                                                               "	Status" +
                                                               " where" +
                                                               "	Id = @Key",
                                                               new Database.QueryParameter("@Key", key, DbType.Int64));

                    // A null reader is treated the same as no matching row.
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // Each matching row yields the string "true", which bool.Parse turns
                            // into true; if several rows match, the last one sets the result.
                            result = bool.Parse(reader["Contains"].ToString());
                        }

                        reader.Dispose();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when no row comes back. That includes a status whose PostedByUserId is NULL
        /// or names a user missing from User, because the inner join's on clause requires
        /// S.PostedByUserId = U.Id.
        /// </summary>
        public IStatus Fetch(long key)
        {
            Twaddle.Common.Twitter.Types.Status result = null;

            using (DatabaseLocker locker = new DatabaseLocker())
            {
                using (IDbConnection db = Database.Connection())
                {
                    // Status columns are aliased with a Status prefix and user columns with a User
                    // prefix, matching the prefixes passed to the FromReader helpers below.
                    IDataReader reader = Database.ExecuteQuery(db, false,
                                                               "select " +
                                                               "S.Id as StatusId, " +
                                                               "S.CreatedAt as StatusCreatedAt, " +
                                                               "S.Text as StatusText, " +
                                                               "S.Source as StatusSource, " +
                                                               "S.Truncated as StatusTruncated, " +
                                                               "S.InReplyToStatusId as StatusInReplyToStatusId, " +
                                                               "S.InReplyToUserId as StatusInReplyToUserId, " +
                                                               "S.Favourite as StatusFavourite, " +
                                                               "S.Latitude as StatusLatitude, " +
                                                               "S.Longitude as StatusLongitude, " +
                                                               "S.Place as StatusPlace, " +
                                                               "" +
                                                               "		U.Id as UserId, " +
                                                               "		U.Name as UserName, " +
                                                               "		U.ScreenName as UserScreenName, " +
                                                               "		U.Location as UserLocation, " +
                                                               "		U.Description as UserDescription, " +
                                                               "		U.ProfileImageUrl as UserProfileImageUrl, " +
                                                               "		U.URL as UserURL, " +
                                                               "		U.Protected as UserProtected, " +
                                                               "		U.Followers as UserFollowers, " +
                                                               "		U.Friends as UserFriends, " +
                                                               "		U.CreatedAt as UserCreatedAt, " +
                                                               "		U.Favourites as UserFavourites, " +
                                                               "		U.UTCOffset as UserUTCOffset, " +
                                                               "		U.Timezone as UserTimezone, " +
                                                               "		U.Statuses as UserStatuses, " +
                                                               "		U.Notifications as UserNotifications, " +
                                                               "		U.Following as UserFollowing " +
                                                               "from   Status S  " +
                                                               "join		User U  " +
                                                               "on			S.Id = @Key and " +
                                                               "			S.PostedByUserId = U.Id",
                                                               new Database.QueryParameter("@Key", key, DbType.Int64));

                    // A using block on a null reader is legal in C# and simply skips disposal; the
                    // null check below keeps Read from being called on it.
                    using (reader)
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // If several rows came back, each one replaces the previous result
                                // and the last one is returned.
                                result = new Twaddle.Common.Twitter.Types.Status(Twaddle.Common.Utilities.Status.FromReader(reader, "Status"));

                                if (fDeep)
                                {
                                    // The user is built from the same row's User-prefixed columns,
                                    // so no second query is needed.
                                    result.SetUser(Twaddle.Common.Utilities.User.FromReader(reader, "User"));
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
