/*
 * Reads and writes cached avatar URLs keyed by user id in the AvatarCacheURL table. Each method
 * takes the factory's lock and opens its own connection for the whole query, so calls are
 * serialised on that lock. One lookup returns a single URL string. The others return a dictionary
 * of Uri objects, filtered by a caller's predicate after the rows are read. UpdateURLs inserts new
 * rows inside a single transaction.
 */
namespace Twaddle.Common.Repository.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Twaddle.Interface;

    public class AvatarURL : IAvatarURLRepository
    {
        private IDatabaseFactory fDBFactory;

        public AvatarURL(IDatabaseFactory dbFactory)
        {
            fDBFactory = dbFactory;
        }

        public string ByUserId(long userId)
        {
            // Returned unchanged when no row matches, so an unknown user gets an empty string
            // rather than null.
            string url = string.Empty;

            using (IDisposable dbLock = fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
                "select ACU.URL as AvatarURL " +
                "from   AvatarCacheURL ACU " +
                "where  ACU.UserId = @UserId ",
                fDBFactory.CreateParameter("@UserId", userId, DbType.Int64)))
            {
                if (reader != null)
                {
                    // If several rows share the user id, each one overwrites url and the last row
                    // read is returned.
                    while (reader.Read())
                    {
                        url = (string)reader["AvatarURL"];
                    }
                }
            }

            return url;
        }

        public Dictionary<long, Uri> AvatarURLs()
        {
            // The predicate accepts every user id, so the result holds the whole table.
            return AvatarURLs((long potential) => { return true; });
        }

        /// <summary>
        /// Returns the cached rows whose user id the match predicate accepts.
        /// </summary>
        public Dictionary<long, Uri> AvatarURLs(Predicate<long> match)
        {
            Dictionary<long, Uri> avatarUrls = new Dictionary<long, Uri>();

            using (IDisposable dbLock = fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
                "select ACU.UserId as UserId, " +
                "       ACU.URL as AvatarURL " +
                "from   AvatarCacheURL ACU "))
            {
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // Filtering happens here rather than in SQL: every row is read and the
                        // predicate decides for each id. A later row with the same id replaces an
                        // earlier one. new Uri throws UriFormatException for a stored value that
                        // is not an absolute URI.
                        if (match((long)reader["UserId"]))
                            avatarUrls[(long)reader["UserId"]] = new Uri((string)reader["AvatarURL"]);
                    }
                }
            }

            return avatarUrls;
        }

        public void UpdateURLs(Dictionary<long, string> urls)
        {
            // An empty dictionary skips the lock, the connection and the transaction entirely.
            if (urls.Count > 0)
            {
                using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection conn = fDBFactory.Connection())
                {
                    // Bulk addition
                    fDBFactory.ExecuteNonQuery(conn, false, "BEGIN IMMEDIATE TRANSACTION");
                    using (ITypedDbCommand addUrl = fDBFactory.PrepareCommand(conn, 
                        "insert into AvatarCacheURL " +
                        "(        UserId, " +
                        "       URL) " +
                        "select @UserId, " +
                        "       @URL ",
                        fDBFactory.CreateParameter("@UserId", DbType.Int64),
                        fDBFactory.CreateParameter("@URL", DbType.String)))
                    {
                        // Each entry becomes one insert through the prepared command, with both
                        // parameters rebound for every row, so each entry is added as a new row.
                        foreach (long userId in urls.Keys)
                        {
                            addUrl["@UserId"].Value = userId;
                            addUrl["@URL"].Value = urls[userId];
                            fDBFactory.ExecuteNonQuery(addUrl);
                        }
                    }
                    fDBFactory.ExecuteNonQuery(conn, false, "COMMIT TRANSACTION");
                }
            }
        }
    }
}
