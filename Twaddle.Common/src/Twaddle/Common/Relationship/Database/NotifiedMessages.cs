/*
 * Records which direct messages have already been notified, using the NotifiedDirectMessage table.
 * With a positive preload count, the constructor reads that many of the highest stored ids once,
 * and Exists answers from that list. Otherwise every Exists call queries the table by id.
 * BulkCreate inserts ids inside one transaction. Each database access holds the factory's lock and
 * its own connection for its whole duration.
 */
namespace Twaddle.Common.Relationship.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Twaddle.Interface;
    using Twaddle.Interface.Twitter;

    public class NotifiedMessages : IRelationshipManager<IDirectMessage>
    {
        /// <summary>
        /// True only when the constructor preloaded ids; it decides whether Exists reads fNotified
        /// or queries the table.
        /// </summary>
        private bool fPreload;
        private IDatabaseFactory fDBFactory;
        /// <summary>
        /// Null unless preloading is on; ids are kept in descending order as read, so a preload
        /// count of 3 over stored ids 5, 9, 12 and 20 gives 20, 12, 9.
        /// </summary>
        private List<long> fNotified;

        /// <summary>
        /// A count of -1 turns preloading off, so every Exists call goes to the database.
        /// </summary>
        public NotifiedMessages(IDatabaseFactory dbFactory) : this(dbFactory, -1) { }

        public NotifiedMessages(IDatabaseFactory dbFactory, int preloadCount) 
        { 
            fDBFactory = dbFactory;

            // A zero or negative count leaves fNotified null and fPreload false.
            if (preloadCount > 0)
            {
                fNotified = new List<long>(preloadCount);
                fPreload = true;
                using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection conn = fDBFactory.Connection())
                using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,"select\tDirectMessageId " + "from\tNotifiedDirectMessage " + "order by " + "    DirectMessageId desc " + "limit  @Limit", fDBFactory.CreateParameter("@Limit",preloadCount, DbType.Int32)))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // The cast needs the column to come back as Int64; any other numeric
                            // type throws InvalidCastException.
                            fNotified.Add((long)reader["DirectMessageId"]);
                        }
                    }
                }
            }
        }

        public bool Exists(IDirectMessage item)
        {
            bool exists = false;

            if(fPreload)
            {
                // A linear scan over at most preloadCount ids; an id that is not in the preloaded
                // set reports false.
                exists = fNotified.Contains(item.Id);
            }
            else
            {
                using (IDisposable dbLock = fDBFactory.Lock())
                using (IDbConnection conn = fDBFactory.Connection())
                using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,"select\t'true' as [Exists] " + "from\tNotifiedDirectMessage " + "where\tDirectMessageId = @DirectMessageId", fDBFactory.CreateParameter("@DirectMessageId",item.Id, DbType.Int64)))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // A matching row yields the literal 'true'; with no row the loop never
                            // runs and exists stays false.
                            exists = Boolean.Parse(reader["Exists"].ToString());
                        }
                    }
                }
            }

            return exists;
        }

        public void Create(IDirectMessage item) { throw new Exception("The method or operation is not implemented."); }
        public void Destroy(IDirectMessage item) { throw new Exception("The method or operation is not implemented."); }

        public void BulkCreate(IDirectMessage[] items)
        {
            using (IDisposable dbLock = fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            {
                // Bulk addition
                fDBFactory.ExecuteNonQuery(conn, false, "BEGIN IMMEDIATE TRANSACTION");
                using (ITypedDbCommand addDMs = fDBFactory.PrepareCommand(conn, 
                    "insert into NotifiedDirectMessage (       DirectMessageId ) select @DirectMessageId ", 
                       fDBFactory.CreateParameter("@DirectMessageId", DbType.Int64)))
                {
                    // One prepared command is reused, with only the id parameter rebound for each
                    // message; an empty array still begins and commits a transaction.
                    foreach (IDirectMessage dm in items)
                    {
                        addDMs["@DirectMessageId"].Value = dm.Id;
                        fDBFactory.ExecuteNonQuery(addDMs);
                    }
                }
                fDBFactory.ExecuteNonQuery(conn, false, "COMMIT TRANSACTION");
            }
        }
    }
}
