/*
 * Stores and reads direct messages in a relational database reached through an IDatabaseFactory.
 * Each method that touches the database holds the factory's Lock() handle and a fresh Connection()
 * until it finishes. Reads join each DirectMessage row to the User table twice, once for the
 * sender and once for the recipient. They alias the columns with the prefixes DirectMessage,
 * SentByUser and ReceivedByUser so the Utilities FromReader helpers can pick their own columns
 * from one row. Writes insert each message with both of its users inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Utilities;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Repository.Database
{
	public class DirectMessage : IDirectMessageRepository
	{
		/// <summary>
		/// Supplies the lock, connections, parameters and command execution used by every method;
		/// it is set once in the constructor and never replaced.
		/// </summary>
		private IDatabaseFactory fDBFactory;

		public DirectMessage (IDatabaseFactory dbFactory)
		{
			fDBFactory = dbFactory;
		}

		/// <summary>
		/// Returns the message with the given id, with Sender and Recipient filled from the joined
		/// User rows. It returns null when no row matches or the reader is null. It also returns
		/// null when either user row is missing, because the inner joins drop the message then.
		/// </summary>
		public IDirectMessage ById (long id)
		{
			Twaddle.Common.Twitter.Types.DirectMessage DirectMessage = null;
			using (IDisposable locker = fDBFactory.Lock ())
			{
				using (IDbConnection Conn = fDBFactory.Connection ())
				{
					// The id filter sits in the first join's condition rather than in a where
					// clause; with inner joins this has the same effect of keeping only the
					// requested message.
					using (IDataReader Reader = fDBFactory.ExecuteQuery (Conn, false,
@"select DM.Id as DirectMessageId,
       DM.SentByUserId as DirectMessageSentByUserId,
       DM.RecipientUserId as DirectMessageRecipientUserId,
       DM.Text as DirectMessageText,
       DM.CreatedAt as DirectMessageCreatedAt,
       SU.Id as SentByUserId,
       SU.Name as SentByUserName,
       SU.ScreenName as SentByUserScreenName,
       SU.Location as SentByUserLocation,
       SU.Description as SentByUserDescription,
       SU.ProfileImageURL as SentByUserProfileImageURL,
       SU.URL as SentByUserURL,
       SU.Protected as SentByUserProtected,
       SU.Followers as SentByUserFollowers,
       SU.Friends as SentByUserFriends,
       SU.CreatedAt as SentByUserCreatedAt,
       SU.Favourites as SentByUserFavourites,
       SU.UTCOffset as SentByUserUTCOffset,
       SU.Timezone as SentByUserTimezone,
       SU.Statuses as SentByUserStatuses,
       SU.Notifications as SentByUserNotifications,
       SU.Following as SentByUserFollowing,
       RU.Id as ReceivedByUserId,
       RU.Name as ReceivedByUserName,
       RU.ScreenName as ReceivedByUserScreenName,
       RU.Location as ReceivedByUserLocation,
       RU.Description as ReceivedByUserDescription,
       RU.ProfileImageURL as ReceivedByUserProfileImageURL,
       RU.URL as ReceivedByUserURL,
       RU.Protected as ReceivedByUserProtected,
       RU.Followers as ReceivedByUserFollowers,
       RU.Friends as ReceivedByUserFriends,
       RU.CreatedAt as ReceivedByUserCreatedAt,
       RU.Favourites as ReceivedByUserFavourites,
       RU.UTCOffset as ReceivedByUserUTCOffset,
       RU.Timezone as ReceivedByUserTimezone,
       RU.Statuses as ReceivedByUserStatuses,
       RU.Notifications as ReceivedByUserNotifications,
       RU.Following as ReceivedByUserFollowing
from   DirectMessage DM
join   User SU on
       DM.Id = @Id and
       SU.Id = DM.SentByUserId
join   User RU on
       RU.Id = DM.RecipientUserId
",
						fDBFactory.CreateParameter ("@Id", id, DbType.Int64)))
					{
						// A null reader is treated as no result, so the method returns null.
						if (Reader != null)
						{
							// Every returned row is read; if more than one row came back, the last
							// one wins.
							while (Reader.Read ())
							{
								DirectMessage = new Twaddle.Common.Twitter.Types.DirectMessage (
									Utilities.DirectMessage.FromReader (Reader, "DirectMessage"));
								if (DirectMessage != null)
								{
									// These prefixes must match the column aliases in the query
									// above: ReceivedByUser for RU and SentByUser for SU.
									DirectMessage.Recipient = Twaddle.Common.Utilities.User.FromReader (Reader, "ReceivedByUser");
									DirectMessage.Sender = Twaddle.Common.Utilities.User.FromReader (Reader, "SentByUser");
								}
							}
						}
					}
				}
			}
			return DirectMessage;
		}

		/// <summary>
		/// Unfiltered form: the predicate accepts every row, so paging only stops short when rows
		/// run out or the five-page cap is reached.
		/// </summary>
		public List<IDirectMessage> RecentReceivedMessages (long receivedByUserId, int count)
		{
			return RecentReceivedMessages (receivedByUserId, count, match => true);
		}

		/// <summary>
		/// Collects up to count messages received by the user, newest first, that pass match. It
		/// re-runs one prepared query a page of count rows at a time, moving the offset on by
		/// count. It stops once the list is full, a page is empty, the reader is null, or five
		/// pages have been read. Example: with count 10 and a predicate passing one row in eight,
		/// it examines offsets 0, 10, 20, 30 and 40, at most 50 rows. It then returns about 6
		/// messages, fewer than asked.
		/// </summary>
		public List<IDirectMessage> RecentReceivedMessages (long receivedByUserId, int count, Predicate<IDirectMessage> match)
		{
			// Count is also the initial capacity, so a negative count throws
			// ArgumentOutOfRangeException here. A count of zero skips the loop and returns an
			// empty list without executing the query.
			List<IDirectMessage> Messages = new List<IDirectMessage> (count);
			int Offset = 0;
			using (IDisposable locker = fDBFactory.Lock ())
			{
				using (IDbConnection Conn = fDBFactory.Connection ())
				{
					using (ITypedDbCommand Command = fDBFactory.PrepareCommand (Conn,
@"select DM.Id as DirectMessageId,
       DM.SentByUserId as DirectMessageSentByUserId,
       DM.RecipientUserId as DirectMessageRecipientUserId,
       DM.Text as DirectMessageText,
       DM.CreatedAt as DirectMessageCreatedAt,
       SU.Id as SentByUserId,
       SU.Name as SentByUserName,
       SU.ScreenName as SentByUserScreenName,
       SU.Location as SentByUserLocation,
       SU.Description as SentByUserDescription,
       SU.ProfileImageURL as SentByUserProfileImageURL,
       SU.URL as SentByUserURL,
       SU.Protected as SentByUserProtected,
       SU.Followers as SentByUserFollowers,
       SU.Friends as SentByUserFriends,
       SU.CreatedAt as SentByUserCreatedAt,
       SU.Favourites as SentByUserFavourites,
       SU.UTCOffset as SentByUserUTCOffset,
       SU.Timezone as SentByUserTimezone,
       SU.Statuses as SentByUserStatuses,
       SU.Notifications as SentByUserNotifications,
       SU.Following as SentByUserFollowing,
       RU.Id as ReceivedByUserId,
       RU.Name as ReceivedByUserName,
       RU.ScreenName as ReceivedByUserScreenName,
       RU.Location as ReceivedByUserLocation,
       RU.Description as ReceivedByUserDescription,
       RU.ProfileImageURL as ReceivedByUserProfileImageURL,
       RU.URL as ReceivedByUserURL,
       RU.Protected as ReceivedByUserProtected,
       RU.Followers as ReceivedByUserFollowers,
       RU.Friends as ReceivedByUserFriends,
       RU.CreatedAt as ReceivedByUserCreatedAt,
       RU.Favourites as ReceivedByUserFavourites,
       RU.UTCOffset as ReceivedByUserUTCOffset,
       RU.Timezone as ReceivedByUserTimezone,
       RU.Statuses as ReceivedByUserStatuses,
       RU.Notifications as ReceivedByUserNotifications,
       RU.Following as ReceivedByUserFollowing
from   DirectMessage DM
join   User SU on
       DM.RecipientUserId = @ReceivedByUserId and
       SU.Id = DM.SentByUserId
join   User RU on
       RU.Id = DM.RecipientUserId
order by
		DM.CreatedAt desc
limit
	@Limit
offset
	@Offset
",
						fDBFactory.CreateParameter ("@ReceivedByUserId", DbType.Int64),
						fDBFactory.CreateParameter ("@Limit", DbType.Int64),
						fDBFactory.CreateParameter ("@Offset", DbType.Int32)))
					{
						while (Messages.Count < count)
						{
							// All three values are rebound on every pass because the command is
							// prepared once and reused; only the offset changes between pages.
							Command ["@ReceivedByUserId"].Value = receivedByUserId;
							Command ["@Limit"].Value = count;
							Command ["@Offset"].Value = Offset;

							using (IDataReader Reader = fDBFactory.ExecuteQuery (Command))
							{
								// A null reader ends paging with whatever has been collected so
								// far.
								if (Reader != null)
								{
									// Tracks whether this page returned any row at all, matched or
									// not, so that an exhausted result set ends the paging.
									bool HaveResults = false;
									while (Reader.Read ())
									{
										HaveResults = true;
										Twaddle.Common.Twitter.Types.DirectMessage DirectMessage =
											new Twaddle.Common.Twitter.Types.DirectMessage (
												Twaddle.Common.Utilities.DirectMessage.FromReader (Reader, "DirectMessage"));
										if (DirectMessage != null)
										{
											DirectMessage.Recipient = Twaddle.Common.Utilities.User.FromReader (Reader, "ReceivedByUser");
											DirectMessage.Sender = Twaddle.Common.Utilities.User.FromReader (Reader, "SentByUser");
											// Rows rejected by the predicate are dropped but still
											// use up a slot in the current page, which is why more
											// pages may be needed.
											if (match (DirectMessage))
												Messages.Add (DirectMessage);
										}
										// Stops reading mid-page once the list is full; the outer
										// loop condition then ends paging.
										if (Messages.Count == count)
											break;
									}
									// Advances by a full page even when the inner loop broke
									// early, which only happens once the list is already full.
									Offset += count;
									// The count*5 cap bounds the scan to five pages, for example
									// 50 rows when count is 10, so a rarely matching predicate
									// cannot page through the whole table.
									if (HaveResults == false || Offset >= count * 5)
										break;
								}
								else
									break;
							}
						}
					}
				}
			}
			return Messages;
		}

		public List<IDirectMessage> RecentSentMessages (long sentBytUserId, int count)
		{
			// Unfiltered form of the sent-message query.
			return RecentSentMessages (sentBytUserId, count, match => true);
		}

		/// <summary>
		/// Follows the same paging and stopping rules as RecentReceivedMessages, but matches rows
		/// on the sender's id instead of the recipient's.
		/// </summary>
		public List<IDirectMessage> RecentSentMessages (long sentByUserId, int count, Predicate<IDirectMessage> match)
		{
			List<IDirectMessage> Messages = new List<IDirectMessage> (count);
			int Offset = 0;
			using (IDisposable locker = fDBFactory.Lock ())
			{
				using (IDbConnection Conn = fDBFactory.Connection ())
				{
					using (ITypedDbCommand Command = fDBFactory.PrepareCommand (Conn,
@"select DM.Id as DirectMessageId,
       DM.SentByUserId as DirectMessageSentByUserId,
       DM.RecipientUserId as DirectMessageRecipientUserId,
       DM.Text as DirectMessageText,
       DM.CreatedAt as DirectMessageCreatedAt,
       SU.Id as SentByUserId,
       SU.Name as SentByUserName,
       SU.ScreenName as SentByUserScreenName,
       SU.Location as SentByUserLocation,
       SU.Description as SentByUserDescription,
       SU.ProfileImageURL as SentByUserProfileImageURL,
       SU.URL as SentByUserURL,
       SU.Protected as SentByUserProtected,
       SU.Followers as SentByUserFollowers,
       SU.Friends as SentByUserFriends,
       SU.CreatedAt as SentByUserCreatedAt,
       SU.Favourites as SentByUserFavourites,
       SU.UTCOffset as SentByUserUTCOffset,
       SU.Timezone as SentByUserTimezone,
       SU.Statuses as SentByUserStatuses,
       SU.Notifications as SentByUserNotifications,
       SU.Following as SentByUserFollowing,
       RU.Id as ReceivedByUserId,
       RU.Name as ReceivedByUserName,
       RU.ScreenName as ReceivedByUserScreenName,
       RU.Location as ReceivedByUserLocation,
       RU.Description as ReceivedByUserDescription,
       RU.ProfileImageURL as ReceivedByUserProfileImageURL,
       RU.URL as ReceivedByUserURL,
       RU.Protected as ReceivedByUserProtected,
       RU.Followers as ReceivedByUserFollowers,
       RU.Friends as ReceivedByUserFriends,
       RU.CreatedAt as ReceivedByUserCreatedAt,
       RU.Favourites as ReceivedByUserFavourites,
       RU.UTCOffset as ReceivedByUserUTCOffset,
       RU.Timezone as ReceivedByUserTimezone,
       RU.Statuses as ReceivedByUserStatuses,
       RU.Notifications as ReceivedByUserNotifications,
       RU.Following as ReceivedByUserFollowing
from   DirectMessage DM
join   User SU on
       DM.SentByUserId = @SentByUserId and
       SU.Id = DM.SentByUserId
join   User RU on
       RU.Id = DM.RecipientUserId
order by
		DM.CreatedAt desc
limit
	@Limit
offset
	@Offset
",
						fDBFactory.CreateParameter ("@SentByUserId", DbType.Int64),
						fDBFactory.CreateParameter ("@Limit", DbType.Int64),
						fDBFactory.CreateParameter ("@Offset", DbType.Int32)))
					{
						while (Messages.Count < count)
						{
							Command ["@SentByUserId"].Value = sentByUserId;
							Command ["@Limit"].Value = count;
							Command ["@Offset"].Value = Offset;

							using (IDataReader Reader = fDBFactory.ExecuteQuery (Command))
							{
								if (Reader != null)
								{
									bool HaveResults = false;
									while (Reader.Read ())
									{
										HaveResults = true;
										Twaddle.Common.Twitter.Types.DirectMessage DirectMessage =
											new Twaddle.Common.Twitter.Types.DirectMessage (
												Twaddle.Common.Utilities.DirectMessage.FromReader (Reader, "DirectMessage"));
										if (DirectMessage != null)
										{
											DirectMessage.Recipient = Twaddle.Common.Utilities.User.FromReader (Reader, "ReceivedByUser");
											DirectMessage.Sender = Twaddle.Common.Utilities.User.FromReader (Reader, "SentByUser");
											if (match (DirectMessage))
												Messages.Add (DirectMessage);
										}
										if (Messages.Count == count)
											break;
									}
									Offset += count;
									// The same five-page cap as the received query applies here.
									if (HaveResults == false || Offset >= count*5)
										break;
								}
								else
									break;
							}
						}
					}
				}
			}
			return Messages;
		}

		/// <summary>
		/// Saves each message and both of its users inside one transaction. A null or empty list
		/// returns before taking the lock. Each message's Sender and Recipient must be non-null,
		/// since their Id and other properties are read without checks.
		/// </summary>
		public void UpdateDirectMessages (List<IDirectMessage> messages)
		{
			if (messages == null || messages.Count == 0)
				return ;
			using (IDisposable locker = fDBFactory.Lock ())
			{
				using (IDbConnection Conn = fDBFactory.Connection ())
				{
					// BEGIN IMMEDIATE is SQLite syntax that takes the write lock at once, so the
					// message and user inserts of the whole batch become visible together at the
					// commit below.
					fDBFactory.ExecuteNonQuery (Conn, false, "BEGIN IMMEDIATE TRANSACTION");
					// Both inserts are prepared once and re-executed for every message, with
					// values rebound per row. The user insert fills LastStatusId from the Status
					// table with the id of that user's newest status by CreatedAt, or null when
					// the user has none.
					using (ITypedDbCommand IDirectMessageCommand = fDBFactory.PrepareCommand (Conn,
@"insert into DirectMessage (
        Id,
        SentByUserId,
        RecipientUserId,
        Text,
        CreatedAt
)
select @Id,
        @SentByUserId,
        @RecipientUserId,
        @Text,
        @CreatedAt
",
						fDBFactory.CreateParameter ("@Id", DbType.Int64),
						fDBFactory.CreateParameter ("@SentByUserId", DbType.Int64),
						fDBFactory.CreateParameter ("@RecipientUserId", DbType.Int64),
						fDBFactory.CreateParameter ("@Text", DbType.String),
						fDBFactory.CreateParameter ("@CreatedAt", DbType.DateTime)))
						using (ITypedDbCommand IUserCommand = fDBFactory.PrepareCommand (Conn,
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
)
select	@Id,
		(
        select  S.Id
        from    Status S
        where   S.PostedByUserId = @Id
        order
        by      S.CreatedAt desc
        limit   1
),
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
						fDBFactory.CreateParameter ("@Id", DbType.Int64),
						fDBFactory.CreateParameter ("@Name", DbType.String),
						fDBFactory.CreateParameter ("@ScreenName", DbType.String),
						fDBFactory.CreateParameter ("@Location", DbType.String),
						fDBFactory.CreateParameter ("@Description", DbType.String),
						fDBFactory.CreateParameter ("@ProfileImageURL", DbType.String),
						fDBFactory.CreateParameter ("@URL", DbType.String),
						fDBFactory.CreateParameter ("@Protected", DbType.Boolean),
						fDBFactory.CreateParameter ("@Followers", DbType.Int32),
						fDBFactory.CreateParameter ("@Friends", DbType.Int32),
						fDBFactory.CreateParameter ("@CreatedAt", DbType.DateTime),
						fDBFactory.CreateParameter ("@Favourites", DbType.Int32),
						fDBFactory.CreateParameter ("@UTCOffset", DbType.Int32),
						fDBFactory.CreateParameter ("@Timezone", DbType.String),
						fDBFactory.CreateParameter ("@Statuses", DbType.Int32),
						fDBFactory.CreateParameter ("@Notifications", DbType.Boolean),
						fDBFactory.CreateParameter ("@Following", DbType.Boolean)))
					{
						// For each message the message row goes in first, then the sender, then
						// the recipient, all through the same two commands.
						foreach (IDirectMessage DirectMessage in messages)
						{
							IDirectMessageCommand ["@Id"].Value = DirectMessage.Id;
							IDirectMessageCommand ["@SentByUserId"].Value = DirectMessage.Sender.Id;
							IDirectMessageCommand ["@RecipientUserId"].Value = DirectMessage.Recipient.Id;
							IDirectMessageCommand ["@Text"].Value = DirectMessage.Text;
							IDirectMessageCommand ["@CreatedAt"].Value = DirectMessage.CreatedAt;
							fDBFactory.ExecuteNonQuery (IDirectMessageCommand);

							// Every user parameter is overwritten before each execute, so no value
							// from the sender carries over into the recipient's row.
							IUserCommand ["@Id"].Value = DirectMessage.Sender.Id;
							IUserCommand ["@Name"].Value = DirectMessage.Sender.Name;
							IUserCommand ["@ScreenName"].Value = DirectMessage.Sender.ScreenName;
							IUserCommand ["@Location"].Value = DirectMessage.Sender.Location;
							IUserCommand ["@Description"].Value = DirectMessage.Sender.Description;
							IUserCommand ["@ProfileImageURL"].Value = DirectMessage.Sender.ProfileImageURL;
							IUserCommand ["@URL"].Value = DirectMessage.Sender.Uri;
							IUserCommand ["@Protected"].Value = DirectMessage.Sender.Protected;
							IUserCommand ["@Followers"].Value = DirectMessage.Sender.Followers;
							IUserCommand ["@Friends"].Value = DirectMessage.Sender.Friends;
							IUserCommand ["@CreatedAt"].Value = DirectMessage.Sender.CreatedAt;
							IUserCommand ["@Favourites"].Value = DirectMessage.Sender.Favourites;
							IUserCommand ["@UTCOffset"].Value = DirectMessage.Sender.UTCOffset;
							// Timezone is only read from the concrete Twitter.Types.User; any
							// other IUser implementation binds null here, and the same holds for
							// the recipient below.
							IUserCommand ["@Timezone"].Value = (DirectMessage.Sender as Twitter.Types.User)?.time_zone;
							IUserCommand ["@Statuses"].Value = DirectMessage.Sender.StatusCount;
							IUserCommand ["@Notifications"].Value = DirectMessage.Sender.Notifications;
							IUserCommand ["@Following"].Value = DirectMessage.Sender.Following;
							fDBFactory.ExecuteNonQuery (IUserCommand);

							IUserCommand ["@Id"].Value = DirectMessage.Recipient.Id;
							IUserCommand ["@Name"].Value = DirectMessage.Recipient.Name;
							IUserCommand ["@ScreenName"].Value = DirectMessage.Recipient.ScreenName;
							IUserCommand ["@Location"].Value = DirectMessage.Recipient.Location;
							IUserCommand ["@Description"].Value = DirectMessage.Recipient.Description;
							IUserCommand ["@ProfileImageURL"].Value = DirectMessage.Recipient.ProfileImageURL;
							IUserCommand ["@URL"].Value = DirectMessage.Recipient.Uri;
							IUserCommand ["@Protected"].Value = DirectMessage.Recipient.Protected;
							IUserCommand ["@Followers"].Value = DirectMessage.Recipient.Followers;
							IUserCommand ["@Friends"].Value = DirectMessage.Recipient.Friends;
							IUserCommand ["@CreatedAt"].Value = DirectMessage.Recipient.CreatedAt;
							IUserCommand ["@Favourites"].Value = DirectMessage.Recipient.Favourites;
							IUserCommand ["@UTCOffset"].Value = DirectMessage.Recipient.UTCOffset;
							IUserCommand ["@Timezone"].Value = (DirectMessage.Recipient as Twitter.Types.User)?.time_zone;
							IUserCommand ["@Statuses"].Value = DirectMessage.Recipient.StatusCount;
							IUserCommand ["@Notifications"].Value = DirectMessage.Recipient.Notifications;
							IUserCommand ["@Following"].Value = DirectMessage.Recipient.Following;
							fDBFactory.ExecuteNonQuery (IUserCommand);
						}
						// Commits only after every message in the list has been inserted, and runs
						// inside the command usings, before the commands are disposed.
						fDBFactory.ExecuteNonQuery (Conn, false, "COMMIT TRANSACTION");
					}
				}
			}
		}

		/// <summary>
		/// Deletes only the message row with this id; its sender and recipient User rows stay. An
		/// unknown id deletes nothing.
		/// </summary>
		public void DeleteMessage (long messageId)
		{
			using (IDisposable locker = fDBFactory.Lock ())
			{
				using (IDbConnection Conn = fDBFactory.Connection ())
				{
					fDBFactory.ExecuteNonQuery (Conn, false,
@"delete from DirectMessage
where  Id = @Id
", fDBFactory.CreateParameter ("@Id", messageId, DbType.Int64));
				}
			}
		}
	}
}
