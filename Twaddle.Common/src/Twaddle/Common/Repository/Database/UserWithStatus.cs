/*
 * Stores and loads users together with their latest status, plus the status that one retweets and
 * its author, across the User and Status tables. UpdateUserList writes each user row with
 * LastStatusId pointing at its status, then the status row with RetweetedStatusId set to -1 when
 * there is no retweet, then the retweeted status and its author. ById and FriendsList read this
 * back with one joined query each. They use LastStatusId to find the status and the -1 marker to
 * decide whether to build a retweet. Every method takes the factory lock before opening a
 * connection.
 */
using System.Collections.Generic;
using System.Data;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using Twaddle.Common.Twitter.Types;
using System;

namespace Twaddle.Common.Repository.Database
{
	public class UserWithStatus : IUserWithStatusRepository
	{
		/// <summary>
		/// Provides the lock, connections, prepared commands and query execution shared by all
		/// three methods.
		/// </summary>
		IDatabaseFactory fDBFactory;

		public UserWithStatus(IDatabaseFactory dbFactory)
		{
			fDBFactory = dbFactory;
		}

		/// <summary>
		/// Returns the user with the given id and its last status; when that status is a retweet,
		/// it also attaches the retweeted status and its author. Returns null when the query yields
		/// no row.
		/// </summary>
		public IUserWithStatus ById(long id)
		{
			Twaddle.Common.Twitter.Types.UserWithStatus Result = null;

			// Every column is aliased with a prefix (Status, User, RTStatus, RTUser) so four
			// objects can be read from one row; the prefix strings passed to FromReader below
			// match these aliases, for example UserScreenName or RTStatusText.
			string SQL = @"select
	S.Id as StatusId,
        S.CreatedAt as StatusCreatedAt,
        S.Text as StatusText,
        S.Source as StatusSource,
        S.Truncated as StatusTruncated,
        S.InReplyToStatusId as StatusInReplyToStatusId,
        S.InReplyToUserId as StatusInReplyToUserId,
        S.Favourite as StatusFavourite,
       S.RetweetedStatusId as StatusRetweetedStatusId,
        S.Latitude as StatusLatitude,
        S.Longitude as StatusLongitude,
        S.Place as StatusPlace, 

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
		U.Following as UserFollowing,
        
        RTS.Id as RTStatusId,
        RTS.CreatedAt as RTStatusCreatedAt,
        RTS.Text as RTStatusText,
        RTS.Source as RTStatusSource,
        RTS.Truncated as RTStatusTruncated,
        RTS.InReplyToStatusId as RTStatusInReplyToStatusId,
        RTS.InReplyToUserId as RTStatusInReplyToUserId,
        RTS.Favourite as RTStatusFavourite,
       RTS.RetweetedStatusId as RTStatusRetweetedStatusId,
        RTS.Latitude as RTStatusLatitude,
        RTS.Longitude as RTStatusLongitude,
        RTS.Place as RTStatusPlace, 

		RTU.Id as RTUserId, 
		RTU.Name as RTUserName, 
		RTU.ScreenName as RTUserScreenName, 
		RTU.Location as RTUserLocation, 
		RTU.Description as RTUserDescription, 
		RTU.ProfileImageUrl as RTUserProfileImageUrl, 
		RTU.URL as RTUserURL, 
		RTU.Protected as RTUserProtected, 
		RTU.Followers as RTUserFollowers, 
		RTU.Friends as RTUserFriends, 
		RTU.CreatedAt as RTUserCreatedAt, 
		RTU.Favourites as RTUserFavourites, 
		RTU.UTCOffset as RTUserUTCOffset, 
		RTU.Timezone as RTUserTimezone, 
		RTU.Statuses as RTUserStatuses, 
		RTU.Notifications as RTUserNotifications, 
		RTU.Following as RTUserFollowing
from
   User U
join
	Status S
on
		U.Id = @UserId
	and	
		U.LastStatusId = S.Id
left join
   Status RTS
on
     RTS.id = S.RetweetedStatusId
left join
   User RTU
on 
     RTS.PostedByUserId = RTU.id
";

			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// The @UserId filter sits in the inner join with Status, so a user whose
					// LastStatusId is null, or names a missing Status row, yields no row and ById
					// returns null even though the User row exists.
					using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, SQL,
							fDBFactory.CreateParameter("@UserId", id, DbType.Int64)
							))
					{
						if (dr != null)
						{
							while (dr.Read())
							{
								Result = new Twaddle.Common.Twitter.Types.UserWithStatus(Twaddle.Common.Utilities.User.FromReader(dr, "User"));
								if (Result != null)
								{
									Result.SetStatus(Twaddle.Common.Utilities.Status.FromReader(dr, "Status"));
									// -1 is the no-retweet marker written by UpdateUserList. For
									// any other value the left joins have filled the RT columns: a
									// status with RetweetedStatusId 42 pulls Status row 42 as RTS
									// and that row's PostedByUserId user as RTU.
									if ((long)dr["StatusRetweetedStatusId"] != -1)
									{
										// The RTStatus columns become a separate Status object
										// attached to the outer status before its author is set on
										// it.
										Result.status.RetweetedStatus = new Twaddle.Common.Twitter.Types.Status(Twaddle.Common.Utilities.Status.FromReader(dr, "RTStatus"));
										if (Result.status.RetweetedStatus != null)
										{
											Result.status.RetweetedStatus.SetUser(Twaddle.Common.Utilities.User.FromReader(dr, "RTUser"));
										}
									}
								}
							}
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Builds the same user, status and retweet graph as ById for every user listed in Friend,
		/// in the order the database returns the rows.
		/// </summary>
		public List<IUserWithStatus> FriendsList()
		{
			List<IUserWithStatus> Result = new List<IUserWithStatus>();

			// Same columns and left joins as ById, but starting from Friend; friends without a
			// stored last status are dropped by the inner join on LastStatusId.
			string SQL = @"select
	S.Id as StatusId,
        S.CreatedAt as StatusCreatedAt,
        S.Text as StatusText,
        S.Source as StatusSource,
        S.Truncated as StatusTruncated,
        S.InReplyToStatusId as StatusInReplyToStatusId,
        S.InReplyToUserId as StatusInReplyToUserId,
        S.Favourite as StatusFavourite,
       S.RetweetedStatusId as StatusRetweetedStatusId,
        S.Latitude as StatusLatitude,
        S.Longitude as StatusLongitude,
        S.Place as StatusPlace, 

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
		U.Following as UserFollowing,
        
        RTS.Id as RTStatusId,
        RTS.CreatedAt as RTStatusCreatedAt,
        RTS.Text as RTStatusText,
        RTS.Source as RTStatusSource,
        RTS.Truncated as RTStatusTruncated,
        RTS.InReplyToStatusId as RTStatusInReplyToStatusId,
        RTS.InReplyToUserId as RTStatusInReplyToUserId,
        RTS.Favourite as RTStatusFavourite,
       RTS.RetweetedStatusId as RTStatusRetweetedStatusId,
        RTS.Latitude as RTStatusLatitude,
        RTS.Longitude as RTStatusLongitude,
        RTS.Place as RTStatusPlace, 

		RTU.Id as RTUserId, 
		RTU.Name as RTUserName, 
		RTU.ScreenName as RTUserScreenName, 
		RTU.Location as RTUserLocation, 
		RTU.Description as RTUserDescription, 
		RTU.ProfileImageUrl as RTUserProfileImageUrl, 
		RTU.URL as RTUserURL, 
		RTU.Protected as RTUserProtected, 
		RTU.Followers as RTUserFollowers, 
		RTU.Friends as RTUserFriends, 
		RTU.CreatedAt as RTUserCreatedAt, 
		RTU.Favourites as RTUserFavourites, 
		RTU.UTCOffset as RTUserUTCOffset, 
		RTU.Timezone as RTUserTimezone, 
		RTU.Statuses as RTUserStatuses, 
		RTU.Notifications as RTUserNotifications, 
		RTU.Following as RTUserFollowing
from
   Friend F
join
	User U
on
		F.UserId = U.Id
join
	Status S
on
		U.LastStatusId = S.Id
left join
   Status RTS
on
     RTS.id = S.RetweetedStatusId
left join
   User RTU
on 
     RTS.PostedByUserId = RTU.id
";

			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					using (IDataReader dr = fDBFactory.ExecuteQuery(dbc, false, SQL))
					{
						if (dr != null)
						{
							// Each row becomes a new object, so a user listed twice in Friend
							// appears twice in the result.
							while (dr.Read())
							{
								Twaddle.Common.Twitter.Types.UserWithStatus userWithStatus = new Twaddle.Common.Twitter.Types.UserWithStatus(Twaddle.Common.Utilities.User.FromReader(dr, "User"));
								if (userWithStatus != null)
								{
									userWithStatus.SetStatus(Twaddle.Common.Utilities.Status.FromReader(dr, "Status"));
									// Same -1 marker test as in ById.
									if ((long)dr["StatusRetweetedStatusId"] != -1)
									{
										userWithStatus.status.RetweetedStatus = new Twaddle.Common.Twitter.Types.Status(Twaddle.Common.Utilities.Status.FromReader(dr, "RTStatus"));
										if (userWithStatus.status.RetweetedStatus != null)
										{
											userWithStatus.status.RetweetedStatus.SetUser(Twaddle.Common.Utilities.User.FromReader(dr, "RTUser"));
										}
									}
									// The user is added only after its status and any retweet have
									// been attached.
									Result.Add(userWithStatus);
								}
							}
						}
					}
				}
			}
			return Result;
		}

		#region IUserWithStatusRepository Members

		/// <summary>
		/// Writes each user, its status and, for a retweet, the retweeted status and its author,
		/// all inside one transaction, reusing two prepared commands for every row.
		/// </summary>
		public void UpdateUserList(List<IUserWithStatus> users)
		{
			// LastStatusId links the user row to the Status row that ById and FriendsList join on.
			string SQLUserInsert = @"insert into User ( 
		Id, 
		LastStatusId, 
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
) select
	@Id, 
		@LastStatusId, 
		@Name, 
		@ScreenName, 
		@Location, 
		@Description, 
		@ProfileImageURL, 
		@URL, 
		@Protected, 
		@Followers, 
		@Friends, 
		@CreatedAt, 
		@Favourites, 
		@UTCOffset, 
		@Timezone, 
		@Statuses, 
		@Notifications, 
		@Following
";

			// RetweetedStatusId holds -1 rather than null when there is no retweet, because the
			// readers compare that column with -1.
			string SQLStatusInsert = @"insert into Status (
		Id, 
		PostedByUserId, 
		CreatedAt, 
		Text, 
		Source, 
		Truncated, 
		InReplyToStatusId, 
		InReplyToUserId, 
		Favourite,
        RetweetedStatusId,
        Longitude,
        Latitude,
        Place
) select
	@Id, 
		@PostedByUserId, 
		@CreatedAt, 
		@Text, 
		@Source, 
		@Truncated, 
		@InReplyToStatusId, 
		@InReplyToUserId, 
		@Favourite,
       @RetweetedStatusId,
        @Longitude,
        @Latitude,
        @Place";

			using (IDisposable padlock = fDBFactory.Lock())
			{
				using (IDbConnection dbc = fDBFactory.Connection())
				{
					// BEGIN IMMEDIATE takes the SQLite write lock as the transaction starts, and
					// the COMMIT after the loop applies every insert for every user together; an
					// empty list just begins and commits.
					fDBFactory.ExecuteNonQuery(dbc, false, "BEGIN IMMEDIATE TRANSACTION");

					// Parameters are declared once with their types, and only their Value changes
					// from row to row.
					using (ITypedDbCommand cmdUser = fDBFactory.PrepareCommand(dbc, SQLUserInsert,
							fDBFactory.CreateParameter("@Id", DbType.Int64),
							fDBFactory.CreateParameter("@LastStatusId", DbType.Int64),
							fDBFactory.CreateParameter("@Name", DbType.String),
							fDBFactory.CreateParameter("@ScreenName", DbType.String),
							fDBFactory.CreateParameter("@Location", DbType.String),
							fDBFactory.CreateParameter("@Description", DbType.String),
							fDBFactory.CreateParameter("@ProfileImageURL", DbType.String),
							fDBFactory.CreateParameter("@URL", DbType.String),
							fDBFactory.CreateParameter("@Protected", DbType.Boolean),
							fDBFactory.CreateParameter("@Followers", DbType.Int32),
							fDBFactory.CreateParameter("@Friends", DbType.Int32),
							fDBFactory.CreateParameter("@CreatedAt", DbType.DateTime),
							fDBFactory.CreateParameter("@Favourites", DbType.Int32),
							fDBFactory.CreateParameter("@UTCOffset", DbType.Int32),
							fDBFactory.CreateParameter("@Timezone", DbType.String),
							fDBFactory.CreateParameter("@Statuses", DbType.Int32),
							fDBFactory.CreateParameter("@Notifications", DbType.Boolean),
							fDBFactory.CreateParameter("@Following", DbType.Boolean)
						))
					{
						using (ITypedDbCommand cmdStatus = fDBFactory.PrepareCommand(dbc, SQLStatusInsert,
								fDBFactory.CreateParameter("@Id", DbType.Int64),
								fDBFactory.CreateParameter("@PostedByUserId", DbType.Int64),
								fDBFactory.CreateParameter("@CreatedAt", DbType.DateTime),
								fDBFactory.CreateParameter("@Text", DbType.String),
								fDBFactory.CreateParameter("@Source", DbType.String),
								fDBFactory.CreateParameter("@Truncated", DbType.Boolean),
								fDBFactory.CreateParameter("@InReplyToStatusId", DbType.Int64),
								fDBFactory.CreateParameter("@InReplyToUserId", DbType.Int64),
								fDBFactory.CreateParameter("@Favourite", DbType.Boolean),
								fDBFactory.CreateParameter("@RetweetedStatusId", DbType.Int64),
								fDBFactory.CreateParameter("@Longitude", DbType.Decimal),
								fDBFactory.CreateParameter("@Latitude", DbType.Decimal),
								fDBFactory.CreateParameter("@Place", DbType.String)
								))
						{
							// Order for each user: the user row, its status, the retweeted status,
							// then the retweeted author's user row.
							foreach (IUserWithStatus item in users)
							{
								// LastStatusId is DBNull when the user has no status; such a user
								// is then left out by the inner joins in ById and FriendsList.
								cmdUser["@LastStatusId"].Value = DBNull.Value;
								if (item.Status != null)
								{
									cmdUser["@LastStatusId"].Value = item.Status.Id;
								}

								// Every cmdUser value is set again for each user, because the
								// retweet branch below leaves the command holding the retweeted
								// author's values.
								cmdUser["@Id"].Value = item.Id;
								cmdUser["@LastStatusId"].Value = DBNull.Value;
								if (item.Status != null)
								{
									cmdUser["@LastStatusId"].Value = item.Status.Id;
								}
								cmdUser["@Name"].Value = item.Name;
								cmdUser["@ScreenName"].Value = item.ScreenName;
								cmdUser["@Location"].Value = item.Location;
								cmdUser["@Description"].Value = item.Description;
								cmdUser["@ProfileImageURL"].Value = item.ProfileImageURL;
								cmdUser["@URL"].Value = item.Uri;
								cmdUser["@Protected"].Value = item.Protected;
								cmdUser["@Followers"].Value = item.Followers;
								cmdUser["@Friends"].Value = item.Friends;
								cmdUser["@CreatedAt"].Value = item.CreatedAt;
								cmdUser["@Favourites"].Value = item.Favourites;
								cmdUser["@UTCOffset"].Value = item.UTCOffset;
								// Timezone is read only when the item is a Twitter.Types.User; for
								// any other IUserWithStatus the parameter receives null.
								cmdUser["@Timezone"].Value = (item as Twitter.Types.User)?.time_zone;
								cmdUser["@Statuses"].Value = item.StatusCount;
								cmdUser["@Notifications"].Value = item.Notifications;
								cmdUser["@Following"].Value = item.Following;

								fDBFactory.ExecuteNonQuery(cmdUser);

								// A user without a status gets only its user row.
								if (item.Status != null)
								{
									cmdStatus["@Id"].Value = item.Status.Id;
									// PostedByUserId is the owning user; the readers find a
									// retweet's author through RTS.PostedByUserId.
									cmdStatus["@PostedByUserId"].Value = item.Id;
									cmdStatus["@CreatedAt"].Value = item.Status.CreatedAt;
									cmdStatus["@Text"].Value = item.Status.Text;
									cmdStatus["@Source"].Value = item.Status.Source;
									cmdStatus["@Truncated"].Value = item.Status.Truncated;
									// A missing reply id is stored as -1, not null.
									cmdStatus["@InReplyToStatusId"].Value = item.Status.InReplyToStatusId ?? -1;
									cmdStatus["@InReplyToUserId"].Value = item.Status.InReplyToUserId ?? -1;
									cmdStatus["@Favourite"].Value = item.Status.Favourited;
									// -1 is the marker ById and FriendsList test before building a
									// retweet; otherwise this is the retweet's id, which is also
									// the Id of the status row inserted next.
									cmdStatus["@RetweetedStatusId"].Value = (item.Status.RetweetedStatus == null) ? -1 : item.Status.RetweetedStatus.Id;
									// Coordinates are written as a pair: if either is missing,
									// both are stored as null, so Longitude 2.35 with no Latitude
									// stores neither.
									if (item.Status.Longitude != null && item.Status.Latitude != null)
									{
										cmdStatus["@Longitude"].Value = item.Status.Longitude.Value;
										cmdStatus["@Latitude"].Value = item.Status.Latitude.Value;
									}
									else
									{
										cmdStatus["@Longitude"].Value = DBNull.Value;
										cmdStatus["@Latitude"].Value = DBNull.Value;
									}
									cmdStatus["@Place"].Value = item.Status.Place;

									fDBFactory.ExecuteNonQuery(cmdStatus);

									// The retweeted status reuses cmdStatus, and every parameter
									// is overwritten, so no value from the outer status carries
									// over.
									if (item.Status.RetweetedStatus != null)
									{
										IStatus rtstatus = item.Status.RetweetedStatus;
										cmdStatus["@Id"].Value = rtstatus.Id;
										// rtstatus.User must be set, since its Id and other fields
										// are read here and below without a null check.
										cmdStatus["@PostedByUserId"].Value = rtstatus.User.Id;
										cmdStatus["@CreatedAt"].Value = rtstatus.CreatedAt;
										cmdStatus["@Text"].Value = rtstatus.Text;
										cmdStatus["@Source"].Value = rtstatus.Source;
										cmdStatus["@Truncated"].Value = rtstatus.Truncated;
										cmdStatus["@InReplyToStatusId"].Value = rtstatus.InReplyToStatusId ?? -1;
										cmdStatus["@InReplyToUserId"].Value = rtstatus.InReplyToUserId ?? -1;
										cmdStatus["@Favourite"].Value = rtstatus.Favourited;
										// Only one level is written: a nested retweet's id is
										// stored in this column, but that status itself is not
										// inserted.
										cmdStatus["@RetweetedStatusId"].Value = (rtstatus.RetweetedStatus == null) ? -1 : rtstatus.RetweetedStatus.Id;
										if (rtstatus.Longitude != null && rtstatus.Latitude != null)
										{
											cmdStatus["@Longitude"].Value = rtstatus.Longitude.Value;
											cmdStatus["@Latitude"].Value = rtstatus.Latitude.Value;
										}
										else
										{
											cmdStatus["@Longitude"].Value = DBNull.Value;
											cmdStatus["@Latitude"].Value = DBNull.Value;
										}
										cmdStatus["@Place"].Value = rtstatus.Place;

										fDBFactory.ExecuteNonQuery(cmdStatus);

										// The retweeted author's row gets LastStatusId set to the
										// retweeted status, so a later ById for that author
										// resolves to it.
										cmdUser["@Id"].Value = rtstatus.User.Id;
										cmdUser["@LastStatusId"].Value = rtstatus.Id;
										cmdUser["@Name"].Value = rtstatus.User.Name;
										cmdUser["@ScreenName"].Value = rtstatus.User.ScreenName;
										cmdUser["@Location"].Value = rtstatus.User.Location;
										cmdUser["@Description"].Value = rtstatus.User.Description;
										cmdUser["@ProfileImageURL"].Value = rtstatus.User.ProfileImageURL;
										cmdUser["@URL"].Value = rtstatus.User.Uri;
										cmdUser["@Protected"].Value = rtstatus.User.Protected;
										cmdUser["@Followers"].Value = rtstatus.User.Followers;
										cmdUser["@Friends"].Value = rtstatus.User.Friends;
										cmdUser["@CreatedAt"].Value = rtstatus.User.CreatedAt;
										cmdUser["@Favourites"].Value = rtstatus.User.Favourites;
										cmdUser["@UTCOffset"].Value = rtstatus.User.UTCOffset;
										cmdUser["@Timezone"].Value = (rtstatus.User as Twitter.Types.User)?.time_zone;
										cmdUser["@Statuses"].Value = rtstatus.User.StatusCount;
										cmdUser["@Notifications"].Value = rtstatus.User.Notifications;
										cmdUser["@Following"].Value = rtstatus.User.Following;

										fDBFactory.ExecuteNonQuery(cmdUser);
									}
								}
							}
						}
					}
					// Commits the whole batch of user and status inserts at once.
					fDBFactory.ExecuteNonQuery(dbc, false, "COMMIT TRANSACTION");
				}
			}
		}
		#endregion
	}
}
