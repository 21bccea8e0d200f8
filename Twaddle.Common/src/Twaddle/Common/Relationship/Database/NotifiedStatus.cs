/*
 * Records which statuses are already noted as notified, kept as StatusId rows in a NotifiedStatus
 * table and reached through the given database factory. With a positive preload count, the
 * constructor reads the newest IDs once and Exists then answers from that in-memory list alone;
 * otherwise each Exists runs its own query. BulkCreate writes rows to the table only, so a
 * preloaded list is a snapshot taken at construction and does not grow. Each database call holds
 * the factory's lock and opens its own connection for its duration.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface.Twitter;
using System.Data;
using Twaddle.Interface;

namespace Twaddle.Common.Relationship.Database
{
    public class NotifiedStatus : IRelationshipManager<IStatus>
    {
        /// <summary>
        /// Owns nothing; the same factory supplies the lock, the connections and the parameters.
        /// </summary>
        private IDatabaseFactory fDBFactory;
        /// <summary>
        /// True only when the constructor got a positive count; it picks the branch Exists takes.
        /// </summary>
        private bool fPreload;
        /// <summary>
        /// Stays null unless preloading, and Exists reads it only when fPreload is set.
        /// </summary>
        private List<long> fNotified;

        /// <summary>
        /// A count of -1 turns preloading off, so every Exists goes to the database.
        /// </summary>
        public NotifiedStatus(IDatabaseFactory dbFactory)
            : this(dbFactory, -1)
        {
        }

        public NotifiedStatus(IDatabaseFactory dbFactory, int preloadCount)
        {
            fDBFactory = dbFactory;
            // Zero or a negative count skips the preload entirely.
            if (preloadCount > 0)
            {
                fNotified = new List<long>(preloadCount);
                fPreload = true;
                using (fDBFactory.Lock())
                {
                    using (IDbConnection conn = fDBFactory.Connection())
                    {
                        // Ordering by StatusId descending with the limit keeps the largest IDs;
                        // with 150 rows and a count of 100, the 50 lowest IDs are left out of the
                        // list.
                        using (
                            IDataReader reader =
                            fDBFactory.ExecuteQuery(
                            conn, false,
                                "select " +
                                "   StatusId " +
                                "from " +
                                "   NotifiedStatus " +
                                "order by " +
                                "    StatusId desc " +
                                "limit " +
                                " @Limit", fDBFactory.CreateParameter("@Limit", preloadCount, DbType.Int32)))
                        {
                            // A null reader is treated as no rows, which leaves the list empty.
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // The unboxing cast needs the column to come back as a 64-bit
                                    // integer; any other boxed type throws InvalidCastException.
                                    fNotified.Add((long)reader["StatusId"]);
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
            // In preload mode an ID outside the loaded window reports false even if its row
            // exists.
            if (fPreload)
            {
                exists = fNotified.Contains(item.Id);
            }
            else
            {
                using (fDBFactory.Lock())
                {
                    using (IDbConnection conn = fDBFactory.Connection())
                    {
                        using (
                            IDataReader reader =
                            fDBFactory.ExecuteQuery(
                            conn, false,
                                "select " +
                                "   'true' as [Exists] " +
                                "from " +
                                "   NotifiedStatus " +
                                "where " +
                                "   StatusId = @StatusId",
                                fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // The query returns the literal 'true' only when a row
                                    // matches; no row leaves exists false.
                                    exists = bool.Parse(reader["Exists"].ToString());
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
            throw new Exception("The method or operation is not implemented.");
        }

        public void Destroy(IStatus item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// All inserts run inside one transaction that is committed after the loop. An empty array
        /// commits an empty transaction, and an insert that throws leaves COMMIT unreached.
        /// </summary>
        public void BulkCreate(IStatus[] items)
        {
            using (fDBFactory.Lock())
            {
                using (IDbConnection conn = fDBFactory.Connection())
                {
                    fDBFactory.ExecuteNonQuery(conn, false, "BEGIN IMMEDIATE TRANSACTION");

                    // The command is prepared once, and only the parameter value changes for each
                    // status.
                    using (ITypedDbCommand cmd = fDBFactory.PrepareCommand(conn, "insert into NotifiedStatus ( " +
                            "      StatusId " +
                            ") select " +
                            "@StatusId ", fDBFactory.CreateParameter("@StatusId", DbType.Int64)))
                    {
                        foreach (IStatus status in items)
                        {
                            cmd["@StatusId"].Value = status.Id;

                            fDBFactory.ExecuteNonQuery(cmd);
                        }
                    }
                    fDBFactory.ExecuteNonQuery(conn, false, "COMMIT TRANSACTION");
                }
            }
        }

        #endregion
    }
}
