using System;
using System.Collections.Generic;
using Twaddle.Interface.Twitter;
using System.Data;
using Twaddle.Interface;

namespace Twaddle.Common.Relationship.Database
{
    /// <summary>
    /// Records which posts are retweets of the account holder's posts, in the RetweetToMe table,
    /// either querying it on each check or consulting the newest ids loaded at construction.
    /// </summary>
    public class RetweetsToMe : IRelationshipManager<IStatus>
    {
        private IDatabaseFactory fDBFactory;
        private bool fPreload;
        private List<long> fRetweets;

        public RetweetsToMe(IDatabaseFactory dbFactory)
            : this(dbFactory, -1)
        {
        }

        public RetweetsToMe(IDatabaseFactory dbFactory, int preloadCount)
        {
            fDBFactory = dbFactory;
            if (preloadCount > 0)
            {
                fRetweets = new List<long>(preloadCount);
                fPreload = true;
                using (fDBFactory.Lock())
                {
                    using (IDbConnection conn = fDBFactory.Connection())
                    {
                        using (
                            IDataReader reader =
                            fDBFactory.ExecuteQuery(
                            conn, false,
                                "select " +
                                "   StatusId " +
                                "from " +
                                "   RetweetToMe " +
                                "order by " +
                                "    StatusId desc " +
                                "limit " +
                                " @Limit", fDBFactory.CreateParameter("@Limit", preloadCount, DbType.Int32)))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    fRetweets.Add((long)reader["StatusId"]);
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
            bool output = false;
            if (fPreload)
            {
                output = fRetweets.Contains(item.Id);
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
                                "   RetweetToMe " +
                                "where " +
                                "   StatusId = @StatusId",
                                fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    output = bool.Parse(reader["Exists"].ToString());
                                }
                            }
                        }
                    }
                }
            }
            return output;
        }

        public void Create(IStatus item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void Destroy(IStatus item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void BulkCreate(IStatus[] items)
        {
            using (fDBFactory.Lock())
            {
                using (IDbConnection conn = fDBFactory.Connection())
                {
                    fDBFactory.ExecuteNonQuery(conn, false, "BEGIN IMMEDIATE TRANSACTION");

                    using (ITypedDbCommand cmd = fDBFactory.PrepareCommand(conn, "insert into RetweetToMe ( " +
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
