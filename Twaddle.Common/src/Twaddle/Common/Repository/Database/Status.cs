/*
 * Reads and writes stored statuses, the users who posted them and any status they retweet, all
 * through the database factory held in fDBFactory. Every database call takes the factory's lock,
 * then opens a connection, in nested using blocks, so both are released when the call returns or
 * throws. The read methods share one select shape whose columns are aliased with the prefixes
 * Status, User, RTStatus and RTUser. The utility readers use those prefixes to build a status, its
 * poster, the retweeted status and that status's poster from a single row. Most list readers page
 * through results newest first and pass each built status to a predicate. UpdateStatusList writes
 * users and statuses inside one transaction and stores -1 for absent reply and retweet ids, which
 * is the same value the readers test to decide whether a row carries a retweet.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.Common.Utilities;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Twitter;
using twaddle = Twaddle.Common.Twitter.Types;

namespace Twaddle.Common.Repository.Database
{
	/// <summary>
	/// Public interface to persisted status data.
	/// </summary>
    public class Status : IStatusRepository
    {
		/// <summary>
		/// Supplies the lock, connections, prepared commands, parameters and query execution used
		/// by every method. It is a public field, so it can be replaced after construction, and if
		/// it is null the first database call throws a NullReferenceException.
		/// </summary>
		public IDatabaseFactory fDBFactory;

        /// <summary>
        /// Stores the factory without checking it. Nothing touches the database until one of the
        /// repository methods is called.
        /// </summary>
        public Status(IDatabaseFactory dbFactory)
        {
            fDBFactory = dbFactory;
        }

        #region IStatusRepository Members

		/// <summary>
		/// Fetches the status with its poster attached by passing true for fetchUser.
		/// </summary>
		public IStatus ById(long id)
        {
			return ById(id, true);
        }

		/// <summary>
		/// Builds a status from each row the query returns, so if more than one row came back the
		/// last one would win. With no row, null is returned. The join to User is an inner join, so
		/// a status whose PostedByUserId matches no user row is not found at all, even though the
		/// status row exists.
		/// </summary>
		public IStatus ById(long id, bool fetchUser)
		{
			// Stays null unless a row is read, and null is the not-found result the caller sees.
			twaddle.Status status = null;

			// The lock covers both the query and the building of every object from the rows, not
			// only the moment the command executes. The connection is disposed before the lock is
			// released because the using blocks nest in that order.
			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// Runs the query directly with the key bound as a 64-bit parameter. The two
					// left joins keep statuses that are not retweets, and for those the RTStatus
					// and RTUser columns come back null.
					using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
@"select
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
	Status S join
	User U on
		S.Id = @Key and
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 									
",
                            fDBFactory.CreateParameter("@Key", id, DbType.Int64)))
					{
						// A null reader from the factory is handled the same way as a query with
						// no rows.
						if (reader != null)
						{
							while (reader.Read())
							{
								// The "Status" prefix corresponds to the StatusId, StatusText and
								// other Status-aliased columns. The retweet branch below reads the
								// same row with the "RTStatus" prefix.
								status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
								if (status != null)
								{
									// When fetchUser is false, the User columns are still selected
									// and returned by the query; they are just not turned into a
									// user object.
									if (fetchUser)
									{
										status.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));
									}
									// The cast requires the column to hold a 64-bit integer.
									// UpdateStatusList writes -1L when a status has no retweet, so
									// any other value is taken to mean a retweet, and the RTStatus
									// and RTUser columns are read.
									if ((long)reader["StatusRetweetedStatusId"] != -1)
									{
										twaddle.Status retweetedStatus = new twaddle.Status(
											Utilities.Status.FromReader(reader, "RTStatus"));

										if (retweetedStatus != null)
										{
											// The retweeted status always gets its poster
											// attached, whatever fetchUser says.
											retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
											status.RetweetedStatus = retweetedStatus;
										}
									}
								}
							}
						}
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Default overload: asks for the poster and accepts every row through
		/// AlwaysMatchPredicate.
		/// </summary>
		public List<IStatus> RecentUpdates(int count)
        {
			return RecentUpdates(count, true, AlwaysMatchPredicate<IStatus>);
        }

		/// <summary>
		/// Collects up to count statuses from all stored statuses, newest first by CreatedAt,
		/// keeping only those that match accepts. It reads pages of count rows at offsets 0, count,
		/// 2·count and so on. It stops when the list is full, when a page is empty, or when five
		/// pages have been read. With count 20, at most 100 rows are examined, so a strict
		/// predicate can yield fewer than 20. A count of 0 returns an empty list without querying,
		/// and a negative count makes the List constructor throw.
		/// </summary>
		public List<IStatus> RecentUpdates(int count, bool fetchUser, Predicate<IStatus> match)
		{
			List<IStatus> statuses = new List<IStatus>(count);

			// Row offset of the next page to request. It starts at the newest status and grows by
			// count after every query.
			int offset = 0;

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// The command is prepared once with typed @Limit and @Offset parameters and
					// then re-executed for each page with new values. It is not rebuilt per page.
					using (ITypedDbCommand command = fDBFactory.PrepareCommand(conn,
@"select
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
	Status S join
	User U on
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
limit
	@Limit offset
	@Offset 
",
						fDBFactory.CreateParameter("@Limit", DbType.Int64),
						fDBFactory.CreateParameter("@Offset", DbType.Int32)))
					{
						// Keeps requesting pages until count statuses have been accepted. The
						// breaks further down can end the loop earlier.
						while (statuses.Count < count)
						{
							// Each page asks for count rows, not for the number still missing, so
							// a later page can return more rows than are needed. The full-list
							// check below stops reading the surplus.
							command["@Limit"].Value = count;
							command["@Offset"].Value = offset;

							// A new reader is opened for each page and disposed before the next
							// page is requested, so only one reader is open on the connection at a
							// time.
							using (IDataReader reader = fDBFactory.ExecuteQuery(command))
							{
								// Records whether this page returned any row at all, accepted or
								// rejected, so that only a truly empty page ends the paging.
								bool anyResults = false;
								if (reader != null)
								{
									while (reader.Read())
									{
										anyResults = true;
										// The status, its poster and its retweet are all built
										// from columns of this one row, so no extra query is
										// issued per status.
										twaddle.Status status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
										if (status != null)
										{
											if (fetchUser)
											{
												// Skipped when fetchUser is false, but the retweet's
												// poster further down is still built.
												status.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));
											}

											// Same -1 test as in ById. A -1 in the retweet id
											// column leaves RetweetedStatus unset.
											if ((long)reader["StatusRetweetedStatusId"] != -1)
											{
												twaddle.Status retweetedStatus = new twaddle.Status(
													Utilities.Status.FromReader(reader, "RTStatus"));

												if (retweetedStatus != null)
												{
													retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
													status.RetweetedStatus = retweetedStatus;
												}
											}
										}
										// The predicate sees the fully built status, including any
										// poster and retweet. Rejected rows are still consumed
										// from the page and are never looked at again.
										if (match(status))
										{
											statuses.Add(status);
										}

										// Stops reading this page as soon as the list reaches
										// count, leaving the rest of the page's rows unread.
										if (statuses.Count == count)
										{
											break;
										}
									}
								}

								// The offset moves by the page size whether or not the page was
								// read to the end. An early break on a full list also ends the
								// outer loop, because statuses.Count is no longer below count.
								offset += count;

								// Ends after an empty page, or once five pages of count rows have
								// been requested. Example with count 10 and 7 stored rows: the
								// first page gives 7, offset becomes 10, the second query at
								// offset 10 returns nothing, and the method returns 7 statuses.
								if (!anyResults || offset >= count * 5)
								{
									break;
								}
							}
						}
					}
				}
			}

			return statuses;
		}

		/// <summary>
		/// Default overload that accepts every timeline row.
		/// </summary>
		public List<IStatus> FriendsTimeline(int count)
		{
			return FriendsTimeline(count, AlwaysMatchPredicate<IStatus>);
		}

		/// <summary>
		/// Pages through the statuses listed in FriendTimeLineStatus, using the same page size and
		/// five-page cap as RecentUpdates. The inner joins drop any timeline entry whose status or
		/// poster row is missing. The poster is always attached here, because there is no fetchUser
		/// switch.
		/// </summary>
		public List<IStatus> FriendsTimeline(int count, Predicate<IStatus> match)
		{
			List<IStatus> statuses = new List<IStatus>(count);

			int offset = 0;

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// Starts from FriendTimeLineStatus and joins each entry to its status by
					// StatusId. Ordering is still by the status's own CreatedAt, not by any column
					// of the timeline table.
					using (ITypedDbCommand command = fDBFactory.PrepareCommand(conn,
@"select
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
	FriendTimeLineStatus F join
	Status S on
		F.StatusId = S.Id join
	User U on
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
limit
	@Limit offset
	@Offset 
",
						fDBFactory.CreateParameter("@Limit", DbType.Int64),
						fDBFactory.CreateParameter("@Offset", DbType.Int32)))
					{
						// The limit and offset are rebound on every pass because one prepared
						// command serves every page.
						while (statuses.Count < count)
						{
							command["@Limit"].Value = count;
							command["@Offset"].Value = offset;

							using (IDataReader reader = fDBFactory.ExecuteQuery(command))
							{
								bool anyResults = false;
								if (reader != null)
								{
									while (reader.Read())
									{
										anyResults = true;
										twaddle.Status status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
										if (status != null)
										{
											status.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));

											if ((long)reader["StatusRetweetedStatusId"] != -1)
											{
												twaddle.Status retweetedStatus = new twaddle.Status(
													Utilities.Status.FromReader(reader, "RTStatus"));

												if (retweetedStatus != null)
												{
													retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
													status.RetweetedStatus = retweetedStatus;
												}
											}
										}
										// The status is tested only after its poster and retweet
										// are attached, so the predicate can inspect either of
										// them.
										if (match(status))
										{
											statuses.Add(status);
										}

										if (statuses.Count == count)
										{
											break;
										}
									}
								}

								// With count 20, successive queries use offsets 0, 20, 40, 60 and
								// 80.
								offset += count;

								// The fifth page leaves offset at 5·count, which ends the loop
								// even when fewer than count statuses were accepted.
								if (!anyResults || offset >= count * 5)
								{
									break;
								}
							}
						}
					}
				}
			}

			return statuses;
		}

		/// <summary>
		/// Default overload for one user's statuses, accepting every row.
		/// </summary>
		public List<IStatus> RecentUpdatesForUser(long userId, int count)
        {
			return RecentUpdatesForUser(userId, count, AlwaysMatchPredicate<IStatus>);
        }

		/// <summary>
		/// Pages through the statuses posted by userId, newest first, with the same limits as
		/// RecentUpdates. An unknown userId gives an empty first page and therefore an empty list.
		/// The poster is attached through SetUser instead of being assigned to the user field as
		/// the other readers do.
		/// </summary>
		public List<IStatus> RecentUpdatesForUser(long userId, int count, Predicate<IStatus> match)
		{
			List<IStatus> statuses = new List<IStatus>(count);

			int offset = 0;

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// The user filter sits in the condition of an inner join, which selects the
					// same rows as a where clause on U.Id would.
					using (ITypedDbCommand command = fDBFactory.PrepareCommand(conn, 
@"select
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
	Status S join
	User U on
		U.Id = @UserId and
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
limit
	@Limit offset
	@Offset 
",
						fDBFactory.CreateParameter("@UserId", DbType.Int64),
						fDBFactory.CreateParameter("@Limit", DbType.Int64),
						fDBFactory.CreateParameter("@Offset", DbType.Int32)))
					{
						while (statuses.Count < count)
						{
							// All three parameters are rebound on every pass, although only the
							// offset differs between pages.
							command["@UserId"].Value = userId;
							command["@Limit"].Value = count;
							command["@Offset"].Value = offset;

							using (IDataReader reader = 
								fDBFactory.ExecuteQuery(command))
							{
								bool anyResults = false;
								if (reader != null)
								{
									while (reader.Read())
									{
										anyResults = true;
										twaddle.Status status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
										if (status != null)
										{
											// Attaches the poster built from the User-prefixed
											// columns through SetUser. The retweet's poster below
											// is attached the same way.
											status.SetUser(Utilities.User.FromReader(reader, "User"));

											if ((long)reader["StatusRetweetedStatusId"] != -1)
											{
												twaddle.Status retweetedStatus = new twaddle.Status(
													Utilities.Status.FromReader(reader, "RTStatus"));

												if (retweetedStatus != null)
												{
													retweetedStatus.SetUser(Utilities.User.FromReader(reader, "RTUser"));
													status.RetweetedStatus = retweetedStatus;
												}
											}
										}
										if (match(status))
										{
											statuses.Add(status);
										}

										if (statuses.Count == count)
										{
											break;
										}
									}
								}

								offset += count;

								// Example with count 5 and a predicate that rejects everything,
								// for a user with at least 25 statuses: pages at offsets 0, 5, 10,
								// 15 and 20 are read, offset reaches 25, and an empty list is
								// returned.
								if (!anyResults || offset >= count * 5)
								{
									break;
								}
							}
						}
					}
				}
			}

			return statuses;
		}

		/// <summary>
		/// Writes each status that has a user, together with that user and, when present, the
		/// retweeted status and its user. All writes happen inside one transaction opened with
		/// BEGIN IMMEDIATE and closed with COMMIT. The two insert commands are prepared once and
		/// reused for every row by overwriting their parameter values, so each parameter must be
		/// set again for every row or it keeps the previous row's value. An empty list still opens
		/// and commits an empty transaction.
		/// </summary>
		public void UpdateStatusList(List<IStatus> statuses)
        {
			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// In SQLite, BEGIN IMMEDIATE takes the write lock when the transaction starts,
					// not at its first write. The commands prepared next run inside this
					// transaction on the same connection.
					fDBFactory.ExecuteNonQuery(conn, false, "BEGIN IMMEDIATE TRANSACTION");
					// Each run of this insert ... select over parameters alone supplies exactly
					// one user row, taking every value from the parameters set in the loop.
					using (ITypedDbCommand userCommand = fDBFactory.PrepareCommand(conn,
@"insert into User (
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
",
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
					fDBFactory.CreateParameter("@Following", DbType.Boolean)))
					{
						// The status insert is prepared next to the user insert and shares the
						// same connection, so its executions fall inside the same transaction.
						using (ITypedDbCommand statusCommand = fDBFactory.PrepareCommand(conn,
@"insert into Status (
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
        Latitude,
        Longitude,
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
        @Latitude,
        @Longitude,
        @Place",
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
					fDBFactory.CreateParameter("@Latitude", DbType.Decimal),
					fDBFactory.CreateParameter("@Longitude", DbType.Decimal),
					fDBFactory.CreateParameter("@Place", DbType.String)))
						{
							// For each status the order of writes is: its user first, then the
							// status, then the retweeted status, and last the retweeted status's
							// user.
							foreach (IStatus status in statuses)
							{
								// A status without a user is not written at all, and neither is
								// its retweet.
								if (status.User != null)
								{
									userCommand["@Id"].Value = status.User.Id;
									// The user row carries the id of the status whose write caused
									// it.
									userCommand["@LastStatusId"].Value = status.Id;
									userCommand["@Name"].Value = status.User.Name;
									userCommand["@ScreenName"].Value = status.User.ScreenName;
									userCommand["@Location"].Value = status.User.Location;
									userCommand["@Description"].Value = status.User.Description;
									userCommand["@ProfileImageURL"].Value = status.User.ProfileImageURL;
									userCommand["@URL"].Value = status.User.Uri;
									userCommand["@Protected"].Value = status.User.Protected;
									userCommand["@Followers"].Value = status.User.Followers;
									userCommand["@Friends"].Value = status.User.Friends;
									userCommand["@CreatedAt"].Value = status.User.CreatedAt;
									userCommand["@Favourites"].Value = status.User.Favourites;
									userCommand["@UTCOffset"].Value = status.User.UTCOffset;
									// The time zone is only read from the concrete twaddle.User.
									// For any other user type, the as-cast yields null and null is
									// assigned.
									userCommand["@Timezone"].Value = (status.User as twaddle.User)?.time_zone;
									userCommand["@Statuses"].Value = status.User.StatusCount;
									userCommand["@Notifications"].Value = status.User.Notifications;
									userCommand["@Following"].Value = status.User.Following;
									fDBFactory.ExecuteNonQuery(userCommand);

									statusCommand["@Id"].Value = status.Id;
									statusCommand["@PostedByUserId"].Value = status.User.Id;
									statusCommand["@CreatedAt"].Value = status.CreatedAt;
									statusCommand["@Text"].Value = status.Text;
									statusCommand["@Source"].Value = status.Source;
									statusCommand["@Truncated"].Value = status.Truncated;
									// An absent reply id is stored as -1 instead of null, the same
									// convention the retweet id follows.
									statusCommand["@InReplyToStatusId"].Value = 
										status.InReplyToStatusId != null ? status.InReplyToStatusId.Value : -1;
									statusCommand["@InReplyToUserId"].Value = 
										status.InReplyToUserId != null ? status.InReplyToUserId.Value : -1;
									statusCommand["@Favourite"].Value = status.Favourited;
									// -1L marks "no retweet". The readers cast
									// StatusRetweetedStatusId to long and compare it with -1, so
									// this value must stay a 64-bit integer.
									statusCommand["@RetweetedStatusId"].Value =
										status.RetweetedStatus != null ? status.RetweetedStatus.Id : -1L;
									// Coordinates are stored only as a pair. If either one is
									// missing, both columns get DBNull; for example, a latitude of
									// 51.5 with no longitude stores neither value.
									if (status.Latitude != null && status.Longitude != null)
									{
										statusCommand["@Longitude"].Value = status.Longitude.Value;
										statusCommand["@Latitude"].Value = status.Latitude.Value;
									}
									else
									{
										statusCommand["@Longitude"].Value = DBNull.Value;
										statusCommand["@Latitude"].Value = DBNull.Value;
									}
									statusCommand["@Place"].Value = status.Place;
									fDBFactory.ExecuteNonQuery(statusCommand);

									// The retweeted status is written as its own Status row
									// through the same statusCommand, so every parameter is
									// overwritten from the retweet before the command runs.
									if (status.RetweetedStatus != null)
									{
										statusCommand["@Id"].Value = status.RetweetedStatus.Id;
										statusCommand["@PostedByUserId"].Value = status.RetweetedStatus.User.Id;
										statusCommand["@CreatedAt"].Value = status.RetweetedStatus.CreatedAt;
										statusCommand["@Text"].Value = status.RetweetedStatus.Text;
										statusCommand["@Source"].Value = status.RetweetedStatus.Source;
										statusCommand["@Truncated"].Value = status.RetweetedStatus.Truncated;
										// The ?? form gives the same -1 default as the conditional
										// form used for the outer status.
										statusCommand["@InReplyToStatusId"].Value =
											status.RetweetedStatus.InReplyToStatusId ?? -1;
										statusCommand["@InReplyToUserId"].Value =
											status.RetweetedStatus.InReplyToUserId ?? -1;
										statusCommand["@Favourite"].Value = status.RetweetedStatus.Favourited;
										// For a retweet of a retweet, only the inner status's id
										// is recorded. That inner status is not itself written as
										// a row by this method.
										statusCommand["@RetweetedStatusId"].Value =
											status.RetweetedStatus.RetweetedStatus == null ? -1 : status.RetweetedStatus.RetweetedStatus.Id;
										if (status.RetweetedStatus.Latitude != null && status.RetweetedStatus.Longitude != null)
										{
											statusCommand["@Longitude"].Value = status.RetweetedStatus.Longitude.Value;
											statusCommand["@Latitude"].Value = status.RetweetedStatus.Latitude.Value;
										}
										else
										{
											statusCommand["@Longitude"].Value = DBNull.Value;
											statusCommand["@Latitude"].Value = DBNull.Value;
										}
										statusCommand["@Place"].Value = status.RetweetedStatus.Place;
										fDBFactory.ExecuteNonQuery(statusCommand);

										// Always insert a user for a retweeet (note that they may be updated again when the retweet is
										// written to the database (from a list).
										userCommand["@Id"].Value = status.RetweetedStatus.User.Id;
										// The retweet author's row records the retweeted status's
										// id as its LastStatusId.
										userCommand["@LastStatusId"].Value = status.RetweetedStatus.Id;
										userCommand["@Name"].Value = status.RetweetedStatus.User.Name;
										userCommand["@ScreenName"].Value = status.RetweetedStatus.User.ScreenName;
										userCommand["@Location"].Value = status.RetweetedStatus.User.Location;
										userCommand["@Description"].Value = status.RetweetedStatus.User.Description;
										userCommand["@ProfileImageURL"].Value = status.RetweetedStatus.User.ProfileImageURL;
										userCommand["@URL"].Value = status.RetweetedStatus.User.Uri;
										userCommand["@Protected"].Value = status.RetweetedStatus.User.Protected;
										userCommand["@Followers"].Value = status.RetweetedStatus.User.Followers;
										userCommand["@Friends"].Value = status.RetweetedStatus.User.Friends;
										userCommand["@CreatedAt"].Value = status.RetweetedStatus.User.CreatedAt;
										userCommand["@Favourites"].Value = status.RetweetedStatus.User.Favourites;
										userCommand["@UTCOffset"].Value = status.RetweetedStatus.User.UTCOffset;
										userCommand["@Timezone"].Value = (status.RetweetedStatus.User as twaddle.User)?.time_zone;
										userCommand["@Statuses"].Value = status.RetweetedStatus.User.StatusCount;
										userCommand["@Notifications"].Value = status.RetweetedStatus.User.Notifications;
										userCommand["@Following"].Value = status.RetweetedStatus.User.Following;
										fDBFactory.ExecuteNonQuery(userCommand);
									}
								}
							}
						}
					}
					// The commit is reached only if every insert above returned normally. An
					// exception anywhere in the loop skips this line.
					fDBFactory.ExecuteNonQuery(conn, false, "COMMIT TRANSACTION");
				}
			}
        }

		/// <summary>
		/// Default overload accepting every mention.
		/// </summary>
		public List<IStatus> Mentions(int count)
		{
			return Mentions(count, AlwaysMatchPredicate<IStatus>);
		}

		/// <summary>
		/// Pages through the statuses listed in the Mention table, newest first, using the same
		/// page size and five-page cap as RecentUpdates. The poster is always attached.
		/// </summary>
		public List<IStatus> Mentions(int count, Predicate<IStatus> match)
		{
			int offset = 0;
			List<IStatus> statuses = new List<IStatus>(count);

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// The Mention table contributes only status ids. Every returned column comes
					// from the Status and User tables joined to it.
					using (ITypedDbCommand command = fDBFactory.PrepareCommand(conn,
@"select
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
	Mention M join
	Status S on
		M.StatusId = S.Id join
	User U on
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
limit
	@Limit offset
	@Offset 		
				",
						fDBFactory.CreateParameter("@Limit", DbType.Int64),
						fDBFactory.CreateParameter("@Offset", DbType.Int32)))
					{
						while (statuses.Count < count)
						{
							command["@Limit"].Value = count;
							command["@Offset"].Value = offset;

							using (IDataReader reader = fDBFactory.ExecuteQuery(command))
							{
								bool anyResults = false;
								if (reader != null)
								{
									while (reader.Read())
									{
										anyResults = true;
										twaddle.Status status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
										if (status != null)
										{
											status.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));

											if ((long)reader["StatusRetweetedStatusId"] != -1)
											{
												twaddle.Status retweetedStatus = new twaddle.Status(
													Utilities.Status.FromReader(reader, "RTStatus"));

												if (retweetedStatus != null)
												{
													retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
													status.RetweetedStatus = retweetedStatus;
												}
											}

											// The predicate and the full-list check run for each
											// built status, and reading the page stops as soon as
											// count statuses have been accepted.
											if (match(status))
											{
												statuses.Add(status);
											}

											if (statuses.Count == count)
											{
												break;
											}
										}
									}
								}

								// Example with count 3 and 4 stored mentions: the first page of 3
								// rows fills the list, reading breaks, offset becomes 3, and the
								// outer loop ends because 3 statuses are already held.
								offset += count;

								if (!anyResults || offset >= count * 5)
								{
									break;
								}
							}
						}
					}
				}
			}


			return statuses;
		}

		/// <summary>
		/// Default overload returning every stored reply.
		/// </summary>
		public List<IStatus> InReplyTo(IStatus status)
		{
			return InReplyTo(status, AlwaysMatchPredicate<IStatus>);
		}

		/// <summary>
		/// Returns all stored statuses whose InReplyToStatusId equals status.Id, newest first, with
		/// no limit and no paging. The predicate filters the rows after they are built. status must
		/// not be null, because its Id is read to build the parameter. A status whose Id is -1
		/// would match every status stored without a reply id, since -1 is the value written for
		/// that case.
		/// </summary>
		public List<IStatus> InReplyTo(IStatus status, Predicate<IStatus> match)
		{
			List<IStatus> replies = new List<IStatus>();

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// This query has no limit or offset and runs once, so every matching reply row
					// is read in a single pass.
					using (IDataReader reader = fDBFactory.ExecuteQuery(conn, false,
@"select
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
	Status S join
	User U on
                  S.InReplyToStatusId = @ReplyStatusId and
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
		",
						fDBFactory.CreateParameter("@ReplyStatusId", status.Id, DbType.Int64)))
					{
						if (reader != null)
						{
							while (reader.Read())
							{
								twaddle.Status replyTo = new twaddle.Status(
									Utilities.Status.FromReader(reader, "Status"));

								if (replyTo != null)
								{
									replyTo.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));

									if ((long)reader["StatusRetweetedStatusId"] != -1)
									{
										twaddle.Status retweetedStatus = new twaddle.Status(
											Utilities.Status.FromReader(reader, "RTStatus"));

										if (retweetedStatus != null)
										{
											retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
											replyTo.RetweetedStatus = retweetedStatus;
										}
									}

									// Every reply row is read and built; the predicate only
									// decides which of them are returned.
									if (match(replyTo))
									{
										replies.Add(replyTo);
									}
								}
							}
						}
					}
				}
			}

			return replies;
		}

		/// <summary>
		/// Pages through the statuses listed in RetweetToMe, newest first, using the same page size
		/// and five-page cap as RecentUpdates. There is no predicate, so every built status is
		/// kept. With count 20 and 50 entries, the first page returns 20 rows and the method stops
		/// after that single query.
		/// </summary>
		public List<IStatus> RecentRetweetsToMe(int count)
		{
			int offset = 0;
			List<IStatus> statuses = new List<IStatus>(count);

			using (IDisposable dbLock = fDBFactory.Lock())
			{
				using (IDbConnection conn = fDBFactory.Connection())
				{
					// The query starts from RetweetToMe and joins each entry to its status by
					// StatusId. The result is ordered by that status's own CreatedAt.
					using (ITypedDbCommand command = fDBFactory.PrepareCommand(conn,
@"select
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
	RetweetToMe RT join
	Status S on
		RT.StatusId = S.Id join
	User U on
		S.PostedByUserId = U.Id left join
        Status RTS on
          RTS.id = S.RetweetedStatusId left join
        User RTU on
          RTS.PostedByUserId = RTU.id 
order by
		S.CreatedAt desc
limit
	@Limit offset
	@Offset 
",
						fDBFactory.CreateParameter("@Limit", DbType.Int64),
						fDBFactory.CreateParameter("@Offset", DbType.Int32)))
					{
						while (statuses.Count < count)
						{
							command["@Limit"].Value = count;
							command["@Offset"].Value = offset;

							using (IDataReader reader = fDBFactory.ExecuteQuery(command))
							{
								bool anyResults = false;
								if (reader != null)
								{
									while (reader.Read())
									{
										anyResults = true;
										twaddle.Status status = new twaddle.Status(Utilities.Status.FromReader(reader, "Status"));
										if (status != null)
										{
											status.user = new twaddle.User(Utilities.User.FromReader(reader, "User"));
											
											if ((long)reader["StatusRetweetedStatusId"] != -1)
											{
												twaddle.Status retweetedStatus = new twaddle.Status(
													Utilities.Status.FromReader(reader, "RTStatus"));

												if (retweetedStatus != null)
												{
													retweetedStatus.user = new twaddle.User(Utilities.User.FromReader(reader, "RTUser"));
													status.RetweetedStatus = retweetedStatus;
												}
											}

											// Added unconditionally, because this reader takes no
											// predicate.
											statuses.Add(status);
										}

										if (statuses.Count == count)
										{
											break;
										}
									}
								}

								offset += count;

								// When fewer than count entries exist, the second query returns an
								// empty page and ends the loop. For example, with 7 entries and
								// count 10, two queries are run.
								if (!anyResults || offset >= count * 5)
								{
									break;
								}
							}
						}
					}
				}
			}

			return statuses;
		}

        #endregion

		/// <summary>
		/// Accepts every item. The default overloads pass it in, so their filtered counterparts
		/// return unfiltered results.
		/// </summary>
		private bool AlwaysMatchPredicate<T>(T potential)
		{
			return true;
		}
    }
}
