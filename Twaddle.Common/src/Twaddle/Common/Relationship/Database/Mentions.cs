/*
 * Tracks which status ids appear in the Mention table. With a positive preloadCount, the
 * constructor reads the newest ids into fMentions once, and Exists then answers from that list
 * without touching the database. Otherwise each Exists call takes the factory lock, opens a
 * connection and looks up the id. BulkCreate writes only to the table, so the preloaded list stays
 * as it was when the object was built.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using System.Data;
using System;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Relationship.Database
{
	public class Mentions : IRelationshipManager<IStatus>
	{
		IDatabaseFactory fDBFactory;

		/// <summary>
		/// Set only when preloadCount &gt; 0, and it picks the in-memory path in Exists.
		/// </summary>
		bool fPreload;
		List<long> fMentions;

		public Mentions(IDatabaseFactory dbFactory)
			: this(dbFactory, -1)
		{ }

		public Mentions(IDatabaseFactory dbFactory, int preloadCount)
		{
			fDBFactory = dbFactory;
			// Zero or a negative count, such as the -1 passed by the one-argument constructor,
			// skips the preload entirely.
			if (preloadCount > 0)
			{
				fMentions = new List<long>(preloadCount);
				fPreload = true;
				using (IDisposable padlock = fDBFactory.Lock())
				{
					using (IDbConnection dbc = fDBFactory.Connection())
					{
						// Ids come highest first, so a preloadCount of 500 keeps the 500 largest
						// StatusIds present at construction.
						using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select
	StatusId
from
	Mention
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
									fMentions.Add((long)dr["StatusId"]);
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
				// Only ids loaded at construction count here, so a mentioned status outside that
				// newest set reads as false.
				Result = fMentions.Contains(item.Id);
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
	Mention
where
	StatusId = @StatusId",
								fDBFactory.CreateParameter("@StatusId", item.Id, DbType.Int64)
								))
						{
							if (dr != null)
							{
								while (dr.Read())
								{
									// Each matching row yields the literal 'true'; with no row,
									// Result stays false.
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
			string SQL = @"insert into Mention (
       StatusId
       ) select
      @StatusId ";

			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// All inserts share one transaction and one prepared command whose @StatusId
					// is rebound for each item; an empty array just begins and commits.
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
