/*
 * Keeps the set of user ids that the current user follows, one per row in a Friend table reached
 * through an injected database factory. Each operation takes the factory's lock, opens a
 * connection and runs its SQL while both are held. An in-memory id list mirrors the table. It is
 * filled at construction only when preloading is chosen, while Create, Destroy and BulkCreate
 * update it in every case. With preloading, Exists reads only that list.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Relationship.Database
{
    /// <summary>
    /// 'Friend' is a database class for managing the people who are friends (someone you follow) with the specified user.
    /// </summary>
    public class Friend : IRelationshipManager<IUser>
    {
        private IDatabaseFactory fDBFactory;
        private List<long> fFriend = new List<long>();
        private bool fPreload; //Determines whether or not we want to preload the people at startup

        #region Constructor
        /// <summary>
        /// Defaults to no preload, so the in-memory list starts empty and Exists goes to the
        /// database.
        /// </summary>
        public Friend(IDatabaseFactory dbFactory) : this(dbFactory, false) { }
        public Friend(IDatabaseFactory dbFactory, bool preload)
        {
            fDBFactory = dbFactory;
            fPreload = preload;

            // Reads every stored UserId once so later Exists calls need no query; a null reader
            // leaves the list empty.
            if (fPreload)
            {
                using (IDisposable dbLock = fDBFactory.Lock())
                    using (IDbConnection dbConn = fDBFactory.Connection())
                        using (IDataReader reader = fDBFactory.ExecuteQuery(dbConn, false, "select\tUserId from\tFriend "))
                        {
                            if (reader != null)
                                while (reader.Read())
                                    fFriend.Add((long)reader["UserId"]);
                        }
            }
        }
        #endregion

        #region IRelationshipManager<IUser> Members
        public bool Exists(IUser item)
        {
            bool exists = false;

            // When preloaded, the answer comes only from the list read in the constructor and kept
            // up by Create, Destroy and BulkCreate, and the database is not queried.
            if (fPreload)
                exists = fFriend.Contains(item.Id);
            else if (item != null)
            {
                using (IDisposable dbLock = fDBFactory.Lock())
                    using (IDbConnection dbConn = fDBFactory.Connection())
                        using (IDataReader reader = fDBFactory.ExecuteQuery(dbConn, false, "select\t'true' as [Exists] from\tFriend where\tUserId = @UserId",
                            fDBFactory.CreateParameter("@UserId", item.Id, DbType.Int64)))
                        {
                            // The query returns the text 'true' for each matching row, so any
                            // match sets the result to true and no match leaves it false.
                            if (reader != null)
                                while (reader.Read())
                                    exists = Boolean.Parse(reader["Exists"].ToString());
                        }
            }
            return exists;
        }

        public void Create(IUser item)
        {
            using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection dbConn = fDBFactory.Connection())
                    fDBFactory.ExecuteNonQuery(dbConn, false, "insert into Friend (\t\tUserId) select\t@UserId",
                        fDBFactory.CreateParameter("@UserId", item.Id, DbType.Int64));
            // The list grows here even without preloading, and calling Create twice for one user
            // adds that id twice.
            fFriend.Add(item.Id);
        }

        public void Destroy(IUser item)
        {
            using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection dbConn = fDBFactory.Connection())
                    fDBFactory.ExecuteNonQuery(dbConn, false, "delete from Friend where\tUserId = @UserId",
                        fDBFactory.CreateParameter("@UserId", item.Id, DbType.Int64));
            // RemoveAll rather than Remove, so every copy left by repeated Create calls goes,
            // matching the delete of all rows for that id.
            fFriend.RemoveAll(id => id == item.Id);
        }

        public void BulkCreate(IUser[] items)
        {
            using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection dbConn = fDBFactory.Connection())
                {
                    // One transaction wraps all the inserts, so the prepared command runs once per
                    // user without a separate commit for each.
                    fDBFactory.ExecuteNonQuery(dbConn, false, "BEGIN IMMEDIATE TRANSACTION");

                    // The command is prepared once with an Int64 parameter that has no value yet;
                    // only that value changes per user.
                    using (ITypedDbCommand dbComm = fDBFactory.PrepareCommand(dbConn, "insert into Friend ( \t\tUserId ) select\t@UserId ",
                        fDBFactory.CreateParameter("@UserId", DbType.Int64)))
                    {
                        foreach (IUser user in items)
                        {
                            // Users are inserted and added to the list in array order; an empty
                            // array just opens and commits an empty transaction.
                            dbComm["@UserId"].Value = user.Id;
                            fDBFactory.ExecuteNonQuery(dbComm);
                            fFriend.Add(user.Id);
                        }
                    }

                    // The commit runs after the command is disposed, on the same connection and
                    // still under the lock.
                    fDBFactory.ExecuteNonQuery(dbConn, false, "COMMIT TRANSACTION");
                }
        }
        #endregion
    }
}
