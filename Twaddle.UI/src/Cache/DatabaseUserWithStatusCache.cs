/*
 * Stores a user together with their latest status in the local database and reads the pair back.
 * Writing the user and status rows is handed to two inner database caches. Add then links the two
 * rows in one transaction, setting the user's LastStatusId and the status's PostedByUserId. Fetch
 * joins User to Status on that LastStatusId and rebuilds both objects from one row. Contains asks
 * the user cache alone, so it can return true for a user that Fetch returns null for, because that
 * user's LastStatusId matches no Status row.
 */
using System;
using System.Data;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Utilities;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	class DatabaseUserWithStatusCache : ICache<long, IUserWithStatus>
	{
		private ICache<long, IStatus> fStatus;
		private ICache<long, IUser> fUser;

		public DatabaseUserWithStatusCache()
		{
			fStatus = new DatabaseStatusCache();
			fUser = new DatabaseUserCache();
		}

		#region ICache<long,IUserWithStatus> Members

		public void Add(long key, IUserWithStatus value)
		{
			using(DatabaseLocker locker = new DatabaseLocker())
			{
				using(IDbConnection cn = Database.Connection())
				{
					fUser.Add(key, value);

					if (value.Status != null)
					{
						// The status row has to exist before the update of Status below, otherwise
						// that update matches no row and the link is lost.
						fStatus.Add(value.Status.Id, value.Status);
						
						// Both link updates run in one immediate transaction, so the user and the
						// status are linked together or not at all.
						Database.ExecuteNonQuery(cn, false, "BEGIN IMMEDIATE TRANSACTION");
						
						// For example, user 42 with status 900 gives User 42 the LastStatusId 900,
						// and the next statement gives Status 900 the PostedByUserId 42.
						Database.ExecuteNonQuery(cn, false,	@"update User set 
												LastStatusId = @LastStatusId where 
												Id = @Key",
							new Database.QueryParameter("@LastStatusId", value.Status.Id, DbType.Int64),
							new Database.QueryParameter("@Key", key, DbType.Int64)
							);

						Database.ExecuteNonQuery(cn, false, @"update Status set 
														PostedByUserId = @PostedByUserId where
														Id = @StatusId",
							new Database.QueryParameter("@PostedByUserId", key, DbType.Int64),
							new Database.QueryParameter("@StatusId", value.Status.Id, DbType.Int64)
							);

						Database.ExecuteNonQuery(cn, false, "COMMIT TRANSACTION");
					}
				}
			}
		}

		public bool Contains(long key)
		{
			return fUser.Contains(key);
		}

		public IUserWithStatus Fetch(long key)
		{
			UserWithStatus result = null;
			using(DatabaseLocker locker = new DatabaseLocker())
			{
				using(IDbConnection cn = Database.Connection())
				{
					// The column aliases carry the prefixes "User" and "Status", which the
					// FromReader calls below use to pick their own columns out of the joined row.
					using(IDataReader reader = Database.ExecuteQuery(cn, false, @"select
											S.Id as StatusId,
											S.CreatedAt as StatusCreatedAt,
											S.Text as StatusText,
											S.Source as StatusSource,
											S.Truncated as StatusTruncated,
											S.InReplyToStatusId as StatusInReplyToStatusId,
											S.InReplyToUserId as StatusInReplyToUserId,
											S.Favourite as StatusFavourite,
											
											U.Id as UserId, 
											U.Name as UserName, 
											U.ScreenName as UserScreenName, 
											U.Location as UserLocation, 
											U.Description as UserDescription, 
											U.ProfileImageUrl as UserProfileImageUrl, 
											U.URL as UserURL, 
											U.Protected as UserProtected, 
											U.Followers as UserFollowers, 
											U.Friends as UserFriends, 
											U.CreatedAt as UserCreatedAt, 
											U.Favourites as UserFavourites, 
											U.UTCOffset as UserUTCOffset, 
											U.Timezone as UserTimezone, 
											U.Statuses as UserStatuses, 
											U.Notifications as UserNotifications, 
											U.Following as UserFollowing
											from   User U
											join	Status S on
													U.Id = @UserId and
													U.LastStatusId = S.Id",
														new Database.QueryParameter("@UserId", key, DbType.Int64)))
					{
						if (reader != null)
						{
							// The join is an inner join, so no row comes back when the user has no
							// matching status and the result stays null; if several rows came
							// back, the last one would win.
							while(reader.Read())
							{
								result = new UserWithStatus(Common.Utilities.User.FromReader(reader, "User"));
								if (result != null)
									result.SetStatus(Common.Utilities.Status.FromReader(reader, "Status"));
							}
						}
					}
				}
			}
			return result;
		}

		#endregion
	}
}
