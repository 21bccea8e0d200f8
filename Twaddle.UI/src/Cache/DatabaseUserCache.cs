/*
 * Stores users in the User table through the table cache base. Add writes one row per user with a
 * single parameterised insert, and the base's Fetch and Contains look rows up by Id. When Fetch
 * finds a row, FromReader turns it back into a user.
 */
using System;
using System.Data;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// User cache backed by the User table.
	/// </summary>
	public class DatabaseUserCache : DatabaseTableCache<IUser>
	{
		/// <summary>
		/// The table name is pasted into the base's lookup query as it stands, so it must match the
		/// table that the insert in Add names.
		/// </summary>
		public DatabaseUserCache()
			: base("User")
		{
		}

		/// <summary>
		/// The Id column replaces on conflict, so adding a key twice overwrites the row; the row's
		/// LastStatusId is carried over.
		/// </summary>
		public override void Add(long key, IUser value)
		{
			// The subselect reads LastStatusId from the row already stored under @Key, and gives
			// null for a new user. Some columns take differently named properties: URL takes Uri
			// and Statuses takes StatusCount. Convert.ToString turns a null link into an empty
			// string instead of throwing.
			Execute("insert into User "
			        + "(Id, LastStatusId, Name, ScreenName, Location, Description, ProfileImageURL, URL, Protected, Followers, Friends, "
			        + "CreatedAt, Favourites, UTCOffset, Statuses, Notifications, Following, GeoEnabled, Verified, Language, ContributorsEnabled"
			        + ") select "
			        + "@Key, (select LastStatusId from User where Id = @Key), @Name, @ScreenName, @Location, @Description, @ProfileImageURL, @URL, "
			        + "@Protected, @Followers, @Friends, @CreatedAt, @Favourites, @UTCOffset, @Statuses, @Notifications, @Following, "
			        + "@GeoEnabled, @Verified, @Language, @ContributorsEnabled",
			        new Database.QueryParameter("@Key", key, DbType.Int64),
			        new Database.QueryParameter("@Name", value.Name, DbType.String),
			        new Database.QueryParameter("@ScreenName", value.ScreenName, DbType.String),
			        new Database.QueryParameter("@Location", value.Location, DbType.String),
			        new Database.QueryParameter("@Description", value.Description, DbType.String),
			        new Database.QueryParameter("@ProfileImageURL", Convert.ToString(value.ProfileImageURL), DbType.String),
			        new Database.QueryParameter("@URL", Convert.ToString(value.Uri), DbType.String),
			        new Database.QueryParameter("@Protected", value.Protected, DbType.Boolean),
			        new Database.QueryParameter("@Followers", value.Followers, DbType.Int32),
			        new Database.QueryParameter("@Friends", value.Friends, DbType.Int32),
			        new Database.QueryParameter("@CreatedAt", value.CreatedAt, DbType.DateTime),
			        new Database.QueryParameter("@Favourites", value.Favourites, DbType.Int32),
			        new Database.QueryParameter("@UTCOffset", value.UTCOffset, DbType.Int32),
			        new Database.QueryParameter("@Statuses", value.StatusCount, DbType.Int32),
			        new Database.QueryParameter("@Notifications", value.Notifications, DbType.Boolean),
			        new Database.QueryParameter("@Following", value.Following, DbType.Boolean),
			        new Database.QueryParameter("@GeoEnabled", value.GeoEnabled, DbType.Boolean),
			        new Database.QueryParameter("@Verified", value.Verified, DbType.Boolean),
			        new Database.QueryParameter("@Language", value.Language, DbType.String),
			        new Database.QueryParameter("@ContributorsEnabled", value.ContributorsEnabled, DbType.Boolean));
		}

		/// <summary>
		/// The base calls this only after the reader has moved onto a found row. The shared user
		/// utility maps the columns to properties.
		/// </summary>
		protected override IUser FromReader(IDataReader reader)
		{
			return Twaddle.Common.Utilities.User.FromReader(reader);
		}
	}
}
