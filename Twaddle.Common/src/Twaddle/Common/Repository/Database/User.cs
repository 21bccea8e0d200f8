/*
 * Loads users from the User table as IUser objects through the shared database factory. Each
 * method takes the factory lock, opens a connection and runs one fixed query. It then hands every
 * row to Utilities.User.FromReader, and the using blocks release the reader, connection and lock
 * in reverse order. ById returns null when no row matches. Friends keeps only users that have a
 * row in Friend, and Contacts returns every stored user.
 */
using System.Collections.Generic;
using System.Data;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using System;

namespace Twaddle.Common.Repository.Database
{
	public class User : IUserRepository
	{
		/// <summary>
		/// Supplies the lock, connections and query execution that every method here relies on.
		/// </summary>
		IDatabaseFactory fDBFactory;

		public User(IDatabaseFactory dbFactory)
		{
			fDBFactory = dbFactory;
		}

		public IUser ById(long id)
		{
			IUser Result = null;
			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select Id,
        Name,
        ScreenName,
        Location,
        Description,
        ProfileImageURL,
        URL,
        Protected,
        Followers,
        Friends,
        CreatedAt,
        Favourites,
        UTCOffset,
        Timezone,
        Statuses,
        Notifications,
        Following
from
   User
where
  Id = @Key
",
							fDBFactory.CreateParameter("@Key", id, DbType.Int64)
							))
					{
						if (dr != null)
						{
							// Each row read overwrites Result, so if the id matched several rows,
							// the last one would be returned.
							while (dr.Read())
							{
								Result = Twaddle.Common.Utilities.User.FromReader(dr);
							}
						}
					}
				}
			}
			return Result;
		}

		public List<IUser> Friends()
		{
			List<IUser> Result = new List<IUser>();
			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// The inner join keeps only users whose Id appears as a Friend.UserId; a user
					// listed twice in Friend comes back twice.
					using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select U.Id,
        U.Name,
        U.ScreenName,
        U.Location,
        U.Description,
        U.ProfileImageURL,
        U.URL,
        U.Protected,
        U.Followers,
        U.Friends,
        U.CreatedAt,
        U.Favourites,
        U.UTCOffset,
        U.Timezone,
        U.Statuses,
        U.Notifications,
        U.Following
from
   User U
join
	Friend F
on
		U.Id = F.UserId
"
							))
					{
						if (dr != null)
						{
							while (dr.Read())
							{
								Result.Add(Twaddle.Common.Utilities.User.FromReader(dr));
							}
						}
					}
				}
			}
			return Result;
		}

		public List<IUser> Contacts()
		{
			List<IUser> Result = new List<IUser>();
			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// There is no filter, so this returns every row in User, whether a friend or
					// not.
					using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, @"select U.Id,
        U.Name,
        U.ScreenName,
        U.Location,
        U.Description,
        U.ProfileImageURL,
        U.URL,
        U.Protected,
        U.Followers,
        U.Friends,
        U.CreatedAt,
        U.Favourites,
        U.UTCOffset,
        U.Timezone,
        U.Statuses,
        U.Notifications,
        U.Following
from
   User U
"
							))
					{
						if (dr != null)
						{
							while (dr.Read())
							{
								Result.Add(Twaddle.Common.Utilities.User.FromReader(dr));
							}
						}
					}
				}
			}
			return Result;
		}
	}
}
