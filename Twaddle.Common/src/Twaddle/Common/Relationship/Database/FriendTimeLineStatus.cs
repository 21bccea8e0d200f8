/*
 * Records which status ids belong to the friend time line in the FriendTimeLineStatus table,
 * answers membership checks, and adds or removes ids. Every database call runs inside a using of
 * the factory's Lock(). With a positive preload count, the constructor loads the newest ids into
 * fFriendTimeLineStatus once. From then on, Exists answers from that list alone, while Create,
 * Destroy and BulkCreate change both the table and the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Relationship.Database
{
    public class FriendTimeLineStatus : IRelationshipManager<IStatus>
    {
        IDatabaseFactory fDBFactory;
        /// <summary>
        /// True only when the constructor got a positive count; it decides whether the list or the
        /// table answers Exists.
        /// </summary>
        bool fPreload;
        /// <summary>
        /// Stays null without preload, so every use is guarded by fPreload.
        /// </summary>
        List<long> fFriendTimeLineStatus;


        public FriendTimeLineStatus(IDatabaseFactory factory)
            : this(factory, -1)
        {
        }

        public FriendTimeLineStatus(IDatabaseFactory factory, int preloadCount)
        {
            fDBFactory = factory;
            // Zero or a negative count, such as the -1 the other constructor passes, skips
            // preloading and leaves fPreload false.
            if (preloadCount > 0)
            {
                fFriendTimeLineStatus = new List<long>(preloadCount);
                fPreload = true;
                using (fDBFactory.Lock())
                using (IDbConnection conn = fDBFactory.Connection())
                {
                    // Ordering by StatusId descending with a limit keeps only the highest ids:
                    // with a count of 200 and 1,000 stored rows, the 800 lower ids are not loaded
                    // and Exists reports false for them.
                    using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
                        @"select	StatusId from	FriendTimeLineStatus " +
                         @"order by     StatusId desc limit  @Limit "
                         , fDBFactory.CreateParameter("@Limit", preloadCount, DbType.Int32)))
                    {
                        if (null != reader)
                        {
                            while (reader.Read())
                            {
                                // The cast unboxes, so StatusId must come back boxed as a 64-bit
                                // integer.
                                fFriendTimeLineStatus.Add((long)reader["StatusId"]);
                            }
                        }
                    }
                }
            }
        }


        #region IRelationshipManager<IStatus> Members

        public bool Exists(IStatus item)
        {
            bool exists = false;
            if (fPreload)
            {
                // Contains scans the list, so each check costs time in proportion to the number of
                // loaded ids.
                exists = fFriendTimeLineStatus.Contains(item.Id);
            }
            else
            {
                using (fDBFactory.Lock())
                using (IDbConnection conn = fDBFactory.Connection())
                {
                    using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
                        @"select	'true' as [Exists] from	FriendTimeLineStatus " +
                        @"where	StatusId = @StatusId"
                        , fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)))
                    {
                        if (null != reader)
                        {
                            while (reader.Read())
                            {
                                // The query returns a row only on a match, so no row leaves exists
                                // false.
                                exists = bool.Parse(reader["Exists"].ToString());
                            }
                        }
                    }
                }
            }
            return exists;
        }

        public void Create(IStatus item)
        {
            // The id is added to the preloaded list too, so Exists sees it at once.
            using (fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            {
                fDBFactory.ExecuteNonQuery(conn, false,
                    @"insert into FriendTimeLineStatus (" +
                    @"		StatusId" +
                    @") " +
                    @"select	@StatusId",
                    fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64) );
                // The list can grow past its preload capacity, since Create never trims it.
                if (fPreload)
                    fFriendTimeLineStatus.Add(item.Id);
            }
        }

        public void Destroy(IStatus item)
        {
            using (fDBFactory.Lock())
                fDBFactory.ExecuteNonQuery(
                    @"delete from FriendTimeLineStatus " +
                    @"where	StatusId = @StatusId",
                    fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64));
            // RemoveAll drops every copy, since Create and BulkCreate may add the same id more
            // than once.
            if (fPreload)
                fFriendTimeLineStatus.RemoveAll(id => id == item.Id);
        }

        public void BulkCreate(IStatus[] items)
        {
            using (fDBFactory.Lock())
            using (IDbConnection conn = fDBFactory.Connection())
            {
                // All inserts run in one transaction that commits only after the last row, so the
                // batch is written together rather than row by row.
                fDBFactory.ExecuteNonQuery(conn, false,
                    @"BEGIN IMMEDIATE TRANSACTION");
                // One prepared command is reused for every item; only the @StatusId value changes
                // between executions.
                using (var cmd = fDBFactory.PrepareCommand(conn,
                    @"insert into FriendTimeLineStatus (" +
                    @"		StatusId" +
                    @") " +
                    @"select	@StatusId",
                    fDBFactory.CreateParameter("@StatusId", DbType.Int64)))
                {
                    foreach (var status in items)
                    {
                        cmd["@StatusId"].Value = status.Id;
                        fDBFactory.ExecuteNonQuery(cmd);
                        // The list is updated per row before COMMIT runs; an empty array still
                        // opens and commits an empty transaction.
                        if (fPreload)
                            fFriendTimeLineStatus.Add(status.Id);
                    }
                }

                fDBFactory.ExecuteNonQuery(conn, false,
                    @"COMMIT TRANSACTION");
            }
        }

        #endregion
    }
}
