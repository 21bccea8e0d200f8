/*
 * Returns the screen names of the users listed in the Friend table, found by joining it to the
 * User table, using the database factory for the lock, connection and query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Twaddle.Interface;

namespace Twaddle.Common.Repository.Database
{
    /// <summary>
    /// Reads the cached friends list for the current user from the database.
    /// </summary>
    public class FriendsList : IFriendsListRepository
    {
        private IDatabaseFactory fDBFactory;

        public FriendsList(IDatabaseFactory dBFactory)
        {
            fDBFactory = dBFactory;
        }

        #region IFriendsListRepository Members

        public List<string> Friends()
        {
            List<string> result = new List<string>();

            // The lock is taken before the connection opens and, by the nesting of the using
            // statements, released only after the reader and connection are disposed.
            using (IDisposable dbLock = fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false, "select U.ScreenName as ScreenName from   Friend F join   User U on     F.UserId = U.Id "))
            {
                // A null reader gives an empty list.
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        result.Add((string)reader["ScreenName"]);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
