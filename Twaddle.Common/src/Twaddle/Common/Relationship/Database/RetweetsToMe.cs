/*
 * Answers whether a post is a retweet of the account holder's posts, and records such posts in the
 * RetweetToMe table. With a positive preload count, the constructor reads that many status ids
 * once, and Exists then checks only that in-memory list. Otherwise each Exists call queries the
 * table. Every database access holds the factory's lock for the whole life of its connection, and
 * BulkCreate writes all of its ids inside one transaction.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using System.Data;
using System;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Relationship.Database
{
	/// <summary>
	/// Keeps track of which posts are retweets of the account holder's posts, in the RetweetToMe
	/// table, either from the database or from a list loaded up front.
	/// </summary>
	public class RetweetsToMe : IRelationshipManager<IStatus>
	{
		IDatabaseFactory fDBFactory;

		/// <summary>
		/// Set only by the constructor. When true, Exists never touches the database and fRetweets
		/// is its only source.
		/// </summary>
		bool fPreload;
		List<long> fRetweets;

		public RetweetsToMe(IDatabaseFactory dbFactory, int preloadCount)
		{
			fDBFactory = dbFactory;
			if (preloadCount > 0)
			{
				fRetweets = new List<long>(preloadCount);
				fPreload = true;
				using (IDisposable padlock = fDBFactory.Lock())
				{
					using (IDbConnection dbc = fDBFactory.Connection())
					{
						// Ids come largest first, so with a preload count of 50 the list holds the
						// 50 highest status ids in the table.
						using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select
	StatusId
from
	RetweetToMe
order by
     StatusId desc
limit
  @Limit
",
								fDBFactory.CreateParameter("@Limit", preloadCount, DbType.Int32)
								))
						{
							if (dr != null)
							{
								while (dr.Read())
								{
									fRetweets.Add((long)dr["StatusId"]);
								}
							}
						}
					}
				}
			}
		}

		public bool Exists(IStatus item)
		{
			bool Result = false;
			if (fPreload)
			{
				// A linear search of the preloaded ids; an id outside the loaded set reads as
				// false.
				Result = fRetweets.Contains(item.Id);
			}
			else
			{
				using (IDisposable padlock = fDBFactory.Lock())
				{
					using (IDbConnection dbc = fDBFactory.Connection())
					{
						using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select
	'true' as [Exists]
from
	RetweetToMe
where
	StatusId = @StatusId",
								fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)
								))
						{
							if (dr != null)
							{
								while (dr.Read())
								{
									// The query yields a row only when the id is stored, so no row
									// leaves Result false.
									Result = bool.Parse(dr["Exists"].ToString());
								}
							}
						}
					}
				}
			}
			return Result;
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
			string SQL = @"insert into RetweetToMe (
       StatusId
       ) select
      @StatusId ";

			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// The transaction begins before the command is prepared, so every insert below
					// is committed together by the final statement.
					fDBFactory.ExecuteNonQuery(dbc, false, "BEGIN IMMEDIATE TRANSACTION");
					using (ITypedDbCommand cmd = fDBFactory.PrepareCommand(dbc, SQL,
						fDBFactory.CreateParameter("@StatusId", DbType.Int64)
						))
					{
						foreach (IStatus item in items)
						{
							cmd["@StatusId"].Value = item.Id;
							fDBFactory.ExecuteNonQuery(cmd);
						}
					}
					fDBFactory.ExecuteNonQuery(dbc, false, "COMMIT TRANSACTION");
				}
			}
		}
	}
}
