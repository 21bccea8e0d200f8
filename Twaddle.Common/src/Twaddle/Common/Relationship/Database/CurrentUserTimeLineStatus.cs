/*
 * Records which status ids belong to the current user's timeline in the CurrentUserTimeLineStatus
 * table, and answers, adds and removes membership through the IRelationshipManager methods. When
 * built with a positive preload count, the constructor reads the highest ids into an in-memory
 * list. Create, Destroy and BulkCreate then update that list after writing the table, so Exists
 * can answer without a query. Each database step runs while holding the factory's Lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using System.Data;

namespace Twaddle.Common.Relationship.Database
{
    public class CurrentUserTimeLineStatus : IRelationshipManager<IStatus>
    {
        private IDatabaseFactory fDBFactory = null;
        /// <summary>
        /// True only when the constructor was given a positive preload count; every use of
        /// fCurrentUserTimeLine is guarded by it, because the list stays null otherwise.
        /// </summary>
        private bool fPreload = false;
        /// <summary>
        /// Cached StatusIds, highest first as loaded, with later additions appended at the end; it
        /// can hold the same id more than once because Create and BulkCreate append without
        /// checking.
        /// </summary>
        private List<Int64> fCurrentUserTimeLine = null;

        /// <summary>
        /// Passing -1 turns preloading off, so Exists always queries the table.
        /// </summary>
        public CurrentUserTimeLineStatus(IDatabaseFactory dbFactory) : this(dbFactory, -1)
        {
        }

        public CurrentUserTimeLineStatus(IDatabaseFactory dbFactory, int preloadCount)
        {
            fDBFactory = dbFactory;

            // Zero or a negative count skips the cache entirely. For example, 200 reads at most
            // 200 ids, largest StatusId first, and sizes the list for that many.
            if (preloadCount > 0)
            {
                fCurrentUserTimeLine = new List<Int64>(preloadCount);

                fPreload = true;

                using (fDBFactory.Lock())
                {
                    using (IDbConnection connection = fDBFactory.Connection())
                    {
                        using (IDataReader sqlReader = fDBFactory.ExecuteQuery(connection,
                            false,
                            "select" +
                            "	StatusId " +
                            "from" +
                            "	CurrentUserTimeLineStatus " +
                            "order by " +
                            "    StatusId desc " +
                            "limit " +
                            " @Limit",
                        fDBFactory.CreateParameter("@Limit", preloadCount, DbType.Int32)))
                        {
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    fCurrentUserTimeLine.Add((Int64)sqlReader["StatusId"]);
                                }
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

            // The cached list is filled in the constructor and kept up by Create, Destroy and
            // BulkCreate.
            if (fPreload)
            {
                // The cache holds only the rows read at construction plus later changes made
                // through this instance, so an id stored in the table beyond the preloaded count
                // reads as absent here.
                exists = fCurrentUserTimeLine.Contains(item.Id);
            }
            else
            {
                using (fDBFactory.Lock())
                {
                    using (IDbConnection connection = fDBFactory.Connection())
                    {
                        using (IDataReader sqlReader = fDBFactory.ExecuteQuery(connection,
                            false,
                            "select" +
                            "	'true' as [Exists] " +
                            "from" +
                            "	CurrentUserTimeLineStatus " +
                            "where" +
                            "	StatusId = @StatusId",
                        fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)))
                        {
                            // No matching row leaves exists false. A match returns the literal
                            // 'true', which bool.Parse turns into true.
                            if (sqlReader != null)
                            {
                                while (sqlReader.Read())
                                {
                                    exists = bool.Parse(sqlReader["Exists"].ToString());
                                }
                            }
                        }
                    }
                }
            }

            return exists;
        }

        public void Create(IStatus item)
        {
            using (fDBFactory.Lock())
            {
                using (IDbConnection connection = fDBFactory.Connection())
                {
                    fDBFactory.ExecuteNonQuery(connection,
                        false,
                        "insert into CurrentUserTimeLineStatus (" +
                            "		StatusId) " +
                            "select" +
                            "	@StatusId",
                        fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64));
                }
            }
            // The cache is updated only after the insert returns, so an insert that throws leaves
            // it unchanged.
            if (fPreload)
            {
                fCurrentUserTimeLine.Add(item.Id);
            }
        }

        public void Destroy(IStatus item)
        {
            using (fDBFactory.Lock())
            {
                fDBFactory.ExecuteNonQuery("delete from CurrentUserTimeLineStatus " +
                    "where" +
                    "	StatusId = @StatusId",
                fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64));
            }
            if (fPreload)
            {
                // RemoveAll rather than Remove drops every copy, since the list may hold the same
                // id more than once.
                fCurrentUserTimeLine.RemoveAll(id => id == item.Id);
            }
        }

        public void BulkCreate(IStatus[] items)
        {
            using (fDBFactory.Lock())
            {
                using (IDbConnection connection = fDBFactory.Connection())
                {
                    // The explicit transaction wraps all the inserts on this one connection so the
                    // final COMMIT commits them together; an empty array still begins and commits
                    // an empty transaction.
                    fDBFactory.ExecuteNonQuery(connection,
                            false,
                            "BEGIN IMMEDIATE TRANSACTION");
                    // One prepared command is reused for every item; only the parameter value
                    // changes per row.
                    using (ITypedDbCommand command = fDBFactory.PrepareCommand(connection,
                        "insert into CurrentUserTimeLineStatus (" +
                            "		StatusId) " +
                            "select" +
                            "	@StatusId",
                        fDBFactory.CreateParameter("@StatusId", DbType.Int64)))
                    {
                        foreach (IStatus status in items)
                        {
                            command["@StatusId"].Value = status.Id;
                            fDBFactory.ExecuteNonQuery(command);
                            if (fPreload)
                            {
                                // Each id joins the cache right after its own insert, before the
                                // commit has run.
                                fCurrentUserTimeLine.Add(status.Id);
                            }
                        }
                    }
                    fDBFactory.ExecuteNonQuery(connection,
                            false,
                            "COMMIT TRANSACTION");
                }
            }
        }

        #endregion
    }
}
