using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace Twaddle.UI
{
	/// <summary>
	/// All members are static; the only value that changes at run time is fRequireVacuum, and the
	/// two lock objects are shared by every thread in the process.
	/// </summary>
	public static class Database
	{
		/// <summary>
		/// Satisfies IDbDataParameter by forwarding every property to a private SQLiteParameter.
		/// The helpers never add it to a command; they copy each property onto a parameter the
		/// command creates. The ExecuteNonQuery overload that takes a connection casts each
		/// argument to this type, so parameters passed there must be QueryParameter instances,
		/// while the other helpers accept any IDbDataParameter.
		/// </summary>
		public class QueryParameter : IDbDataParameter, IDataParameter
		{
			/// <summary>
			/// Created with the object and never replaced, so every property of one QueryParameter
			/// reads and writes this single backing parameter.
			/// </summary>
			IDbDataParameter fParameter = new SQLiteParameter();

			/// <summary>
			/// Shorthand for an input parameter with a null value; the value can be set later
			/// through Value.
			/// </summary>
			[System.Diagnostics.DebuggerStepThrough]
			public QueryParameter(string name, DbType type) : this(name, null, type)
			{}

			[System.Diagnostics.DebuggerStepThrough]
			public QueryParameter(string name, object value, DbType type) : this(name, value, type, ParameterDirection.Input)
			{}

			/// <summary>
			/// Sets name, value, type and direction on the backing parameter; precision, scale,
			/// size and the source settings keep whatever defaults SQLiteParameter gives them.
			/// </summary>
			[System.Diagnostics.DebuggerStepThrough]
			public QueryParameter(string name, object value, DbType type, ParameterDirection direction)
			{
				fParameter.ParameterName = name;
				fParameter.Value         = value;
				fParameter.DbType        = type;
				fParameter.Direction     = direction;
			}

			/// <summary>
			/// Read-only alias of ParameterName; both return the same backing value.
			/// </summary>
			public string Name
			{
				get { return fParameter.ParameterName; }
			}

			public byte Precision
			{
				get { return fParameter.Precision; }
				set { fParameter.Precision = value; }
			}

			public byte Scale
			{
				get { return fParameter.Scale; }
				set { fParameter.Scale = value; }
			}

			public int Size
			{
				get { return fParameter.Size; }
				set { fParameter.Size = value; }
			}

			public DbType DbType
			{
				get { return fParameter.DbType; }
				set { fParameter.DbType = value; }
			}

			public ParameterDirection Direction
			{
				get { return fParameter.Direction; }
				set { fParameter.Direction = value; }
			}

			/// <summary>
			/// Read-only here, so the flag stays at the backing parameter's default; the copying
			/// helpers never transfer it to the command's parameter.
			/// </summary>
			public bool IsNullable
			{
				get { return fParameter.IsNullable; }
			}

			public string ParameterName
			{
				get { return fParameter.ParameterName; }
				set { fParameter.ParameterName = value; }
			}

			public string SourceColumn
			{
				get { return fParameter.SourceColumn; }
				set { fParameter.SourceColumn = value; }
			}

			public DataRowVersion SourceVersion
			{
				get { return fParameter.SourceVersion; }
				set { fParameter.SourceVersion = value; }
			}

			public object Value
			{
				get { return fParameter.Value; }
				set { fParameter.Value = value; }
			}
		}

		/// <summary>
		/// Stateless wrapper that forwards each call to the static Database member of the same
		/// name, so code holding an IDatabaseFactory reaches this database without naming the
		/// static class. Separate instances behave identically.
		/// </summary>
		public class DatabaseFactory : Twaddle.Interface.IDatabaseFactory, Twaddle.Interface.IDependency
		{
			/// <summary>
			/// Returns a new DatabaseLocker for the caller to dispose when its work ends; the
			/// wrapper takes no lock of its own.
			/// </summary>
			public IDisposable Lock()
			{
				return new DatabaseLocker();
			}

			/// <summary>
			/// Same open connection that Database.Connection hands out; the caller owns it and must
			/// close or dispose it.
			/// </summary>
			public IDbConnection Connection()
			{
				return Database.Connection();
			}

			public Twaddle.Interface.ITypedDbCommand PrepareCommand(IDbConnection con, string text, params IDbDataParameter[] parameters)
			{
				return Database.PrepareCommand(con, text, parameters);
			}

			public int ExecuteNonQuery(string query, params IDbDataParameter[] parameters)
			{
				return Database.ExecuteNonQuery(query, parameters);
			}

			public int ExecuteNonQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters)
			{
				return Database.ExecuteNonQuery(con, canCloseCon, query, parameters);
			}

			public int ExecuteNonQuery(IDbCommand cmd)
			{
				return Database.ExecuteNonQuery(cmd);
			}

			public IDataReader ExecuteQuery(string query, params IDbDataParameter[] parameters)
			{
				return Database.ExecuteQuery(query, parameters);
			}

			public IDataReader ExecuteQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters)
			{
				return Database.ExecuteQuery(con, canCloseCon, query, parameters);
			}

			public IDataReader ExecuteQuery(IDbCommand cmd)
			{
				return Database.ExecuteQuery(cmd);
			}

			/// <summary>
			/// Returns QueryParameter rather than a raw SQLite parameter, which keeps the value
			/// usable with the ExecuteNonQuery overload that casts every parameter to
			/// QueryParameter.
			/// </summary>
			public IDbDataParameter CreateParameter(string name, object value, DbType type)
			{
				return new QueryParameter(name, value, type);
			}

			public IDbDataParameter CreateParameter(string name, DbType type)
			{
				return new QueryParameter(name, type);
			}
		}

		/// <summary>
		/// True once Init has run at least one upgrader in this process; Init is the only code here
		/// that sets it, and nothing here resets it.
		/// </summary>
		public static bool RequireVacuum
		{
			get { return fRequireVacuum; }
		}

		/// <summary>
		/// Target version for Init. The upgrades table must hold a key for every value from 0 up to
		/// one below this, and the last upgrader records this constant itself.
		/// </summary>
		const int kSchemaVersion = 17;
		/// <summary>
		/// File name joined to Constants.Application.Path to form the Data Source in kConnection,
		/// so the database sits in that directory.
		/// </summary>
		const string kDatabaseName = "Twaddle.db3";
		/// <summary>
		/// Remember to change kSchemaVersion after adding a new
		/// block of update code.
		/// </summary>
		static readonly string kConnection = string.Format("Data Source={0};Synchronous=Full;Default Timeout=5;Journal Mode=Memory;Enlist=N", System.IO.Path.Combine(Constants.Application.Path, kDatabaseName));
		static bool fRequireVacuum = false;

		/// <summary>
		/// Held around each statement execution by the helpers below, so no two threads in this
		/// process run a statement through them at once. Monitor locks are reentrant, which lets
		/// SetPragmas call back into ExecuteNonQuery while the opener still holds it. It is
		/// released once a reader is returned, so the rows are read outside it.
		/// </summary>
		static object fLock = new object();
		/// <summary>
		/// Separate lock for callers that keep several statements together through Lock and Unlock;
		/// the statement helpers do not take it themselves.
		/// </summary>
		static object fCallerLock = new object();

		/// <summary>
		/// Brings the stored schema up to kSchemaVersion one step at a time. Each upgrader at key n
		/// writes n + 1 as the stored version inside its own transaction. If an upgrade is
		/// interrupted, the next start resumes from the last committed step; a statement that fails
		/// in a step rolls the step back and stops Init with its exception.
		/// </summary>
		public static void Init()
		{
			// Key n is the stored version an upgrader expects to find, and each upgrader writes n
			// + 1 when it succeeds. InitialSetup at key 0 creates AppSettings and inserts version
			// 1 rather than updating a row.
			Dictionary<int, Twaddle.Interface.AnonymousDelegate> upgrades = new Dictionary<int, Twaddle.Interface.AnonymousDelegate>();
			upgrades[0] = InitialSetup;
			upgrades[1] = CreateFriendsList;
			upgrades[2] = CreateFriendsTimeLineStatus;
			upgrades[3] = CreateCurrentUserTimeLineStatus;
			upgrades[4] = CreateStatusUserWithOnConflictReplace;
			upgrades[5] = CreateMentions;
			upgrades[6] = CreateDirectMessages;
			upgrades[7] = CreateAvatarCacheURL;
			upgrades[8] = SplitNotificationSettings;
			upgrades[9] = SplitRefreshSettings;
			upgrades[10] = CreateNotifiedStatus;
			upgrades[11] = CreateGeoVerifiedLanguageContributorsUserFields;
			upgrades[12] = CreateRetweetedGeoStatusFields;
			upgrades[13] = CreateRetweetsToMe;
			upgrades[14] = RenameCoordinatedToCoordinates;
			upgrades[15] = SplitCoordinatesIntoLongitudeAndLatitude;
			upgrades[16] = CreateNotifiedMessages;

			// The version is read back from the file after every step rather than incremented
			// here, so the loop moves on only when an upgrader has committed its new version. E.g.
			// a file at 14 runs keys 14, 15 and 16 and ends at 17. A version with no key would be
			// read back unchanged on every pass, so the keys must stay contiguous.
			for (int version = GetSchemaVersion(); version < kSchemaVersion; version = GetSchemaVersion())
			{
				Twaddle.Interface.AnonymousDelegate upgrader = null;

				if (upgrades.ContainsKey(version))
				{
					upgrader = upgrades[version];
				}

				if (upgrader != null)
				{
					upgrader();
					// Set only after an upgrader returns; an upgrader that throws leaves the flag
					// as it was, and its exception leaves Init.
					fRequireVacuum = true;
				}
			}
		}

		/// <summary>
		/// Enters fCallerLock on the calling thread. Each Lock needs a matching Unlock on the same
		/// thread, and nested Locks on one thread need as many Unlocks, since Monitor counts
		/// reentries.
		/// </summary>
		public static void Lock()
		{
			System.Threading.Monitor.Enter(fCallerLock);
		}

		/// <summary>
		/// Monitor.Exit throws SynchronizationLockException when the calling thread does not hold
		/// fCallerLock, so call this only after Lock on the same thread.
		/// </summary>
		public static void Unlock()
		{
			System.Threading.Monitor.Exit(fCallerLock);
		}

		/// <summary>
		/// Warning: You must remember to close the connection after you're finished.
		/// </summary>
		public static IDbConnection Connection()
		{
			var connection = new SQLiteConnection(kConnection);
			SetPragmas(connection);

			return connection;
		}

		public static Twaddle.Interface.IDatabaseFactory Factory()
		{
			return new DatabaseFactory();
		}

		/// <summary>
		/// Builds a reusable command on con without running it. Each parameter is copied onto one
		/// the command creates, so later values go through the command's own parameters by name, as
		/// SplitCoordinatesIntoLongitudeAndLatitude does. Unlike the other helpers, this method
		/// takes no lock, does not open con and catches nothing.
		/// </summary>
		public static Twaddle.Interface.ITypedDbCommand PrepareCommand(IDbConnection con, string text, params IDbDataParameter[] parameters)
		{
			var command = new DatabaseCommand();
			command.Connection = con;
			command.CommandText = text;

			foreach (var parameter in parameters)
			{
				var copy = command.CreateParameter();
				copy.DbType = parameter.DbType;
				copy.Direction = parameter.Direction;
				copy.ParameterName = parameter.ParameterName;
				copy.Precision = parameter.Precision;
				copy.Scale = parameter.Scale;
				copy.Size = parameter.Size;
				copy.SourceColumn = parameter.SourceColumn;
				copy.SourceVersion = parameter.SourceVersion;
				copy.Value = parameter.Value;
				command.Parameters.Add(copy);
			}

			// Prepare is called once, before any values are rebound, so a caller can change
			// parameter values and run the same command repeatedly.
			command.Prepare();
			return command;
		}

		public static int ExecuteNonQuery(string query, params IDbDataParameter[] parameters)
		{
			// Uses a fresh connection and passes true, so that connection is closed before
			// returning. The parameters must be QueryParameter instances, because the overload
			// below casts them.
			return Database.ExecuteNonQuery(Database.Connection(), true, query, parameters);
		}

		/// <summary>
		/// Returns the affected row count, or -1 when the statement failed. Failures are traced; on
		/// a connection of its own they are swallowed. If canCloseCon is false, the connection stays
		/// open for the caller's following statements, which is how the upgrade transactions span
		/// several calls; a failure there is rethrown, so the caller's statements stop before its
		/// COMMIT and its transaction rolls back when it disposes the connection.
		/// </summary>
		public static int ExecuteNonQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters)
		{
			int result = -1;

			// fLock covers the whole retry loop and the close, so a retried statement keeps the
			// lock between attempts.
			lock (fLock)
			{
				int retries = 0;
				bool retry = true;

				// At most four attempts: the first plus three retries, each only after a Locked
				// result. Trace: attempts 1 to 3 fail with Locked and raise retries to 3; a fourth
				// Locked failure finds retries < 3 false and ends with -1 or a rethrow. Retries
				// follow at once, with no pause.
				while (retry)
				{
					try
					{
						if (con.State != ConnectionState.Open)
						{
							con.Open();
							SetPragmas(con);
						}

						// A new command is built for each attempt and disposed at its end, so a
						// retry rebuilds the command and its parameters from scratch.
						using (var command = con.CreateCommand())
						{
							command.CommandText = query;

							// The foreach casts each element to QueryParameter, so any other
							// IDbDataParameter throws InvalidCastException here, which the
							// SQLiteException handler does not catch.
							foreach (QueryParameter parameter in parameters)
							{
								var copy = command.CreateParameter();
								copy.DbType = parameter.DbType;
								copy.Direction = parameter.Direction;
								copy.ParameterName = parameter.ParameterName;
								copy.Precision = parameter.Precision;
								copy.Scale = parameter.Scale;
								copy.Size = parameter.Size;
								copy.SourceColumn = parameter.SourceColumn;
								copy.SourceVersion = parameter.SourceVersion;
								copy.Value = parameter.Value;
								command.Parameters.Add(copy);
							}

							// retry is cleared only after this returns; if it throws, the handler
							// alone decides whether another attempt follows.
							result = command.ExecuteNonQuery();
							retry = false;
						}
					}
					catch (SQLiteException ex)
					{
						OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Database::ExecuteNonQuery caused an exception: {0} when executing \"{1}\"", ex.Message, query));

						// Only Locked is worth retrying, because another statement may release it.
						// Every other error ends the loop with -1, or reaches a caller that keeps
						// the connection.
						if (ex.ResultCode == SQLiteErrorCode.Locked && retries < 3)
						{
							retry = true;
							retries++;
						}
						else
						{
							retry = false;
							result = -1;
							if (!canCloseCon)
								throw;
						}
					}
				}

				// Reached only when the loop ends without a rethrow; with canCloseCon false the
				// caller's connection stays open whatever the outcome.
				if (canCloseCon)
				{
					con.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Runs a command the caller built, opening its connection first if needed. The connection
		/// is not closed and the command is not disposed here; both stay with the caller. SQLite
		/// failures are traced without the statement text and give -1, with no retry.
		/// </summary>
		public static int ExecuteNonQuery(IDbCommand cmd)
		{
			int result = -1;
			lock (fLock)
			{
				try
				{
					if (cmd.Connection.State != ConnectionState.Open)
					{
						cmd.Connection.Open();
						SetPragmas(cmd.Connection);
					}

					result = cmd.ExecuteNonQuery();
				}
				catch (SQLiteException ex)
				{
					OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Database::ExecuteNonQuery caused an exception: {0} when executing", ex.Message));
				}
			}

			return result;
		}

		/// <summary>
		/// Warning: You must remember to close 
		/// the connection after you're finished.
		/// </summary>
		public static IDataReader ExecuteQuery(string query, params IDbDataParameter[] parameters)
		{
			// Passes a fresh connection and true into the overload below, which hands both to
			// DatabaseReader. On an SQLite failure the result is null, so callers test for null
			// before reading, as GetSchemaVersion does.
			return Database.ExecuteQuery(Database.Connection(), true, query, parameters);
		}

		public static IDataReader ExecuteQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters)
		{
			IDataReader result = null;
			lock (fLock)
			{
				try
				{
					if (con.State != ConnectionState.Open)
					{
						con.Open();
						SetPragmas(con);
					}

					// Not wrapped in a using: the command goes into DatabaseReader together with
					// the live reader, so it must outlive this method.
					IDbCommand command = con.CreateCommand();
					command.CommandText = query;

					foreach (IDbDataParameter parameter in parameters)
					{
						var copy = command.CreateParameter();
						copy.DbType = parameter.DbType;
						copy.Direction = parameter.Direction;
						copy.ParameterName = parameter.ParameterName;
						copy.Precision = parameter.Precision;
						copy.Scale = parameter.Scale;
						copy.Size = parameter.Size;
						copy.SourceColumn = parameter.SourceColumn;
						copy.SourceVersion = parameter.SourceVersion;
						copy.Value = parameter.Value;
						command.Parameters.Add(copy);
					}

					// ExecuteReader runs under fLock, but the rows are read after the lock is
					// released, by whoever holds the returned reader.
					result = new DatabaseReader(con, canCloseCon, command, command.ExecuteReader());
				}
				catch (SQLiteException ex)
				{
					OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Database::ExecuteQuery caused an exception: {0} when executing \"{1}\"", ex.Message, query));
					result = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Runs a command the caller built and wraps its reader. Unlike the query-string overload,
		/// the command and connection come from the caller, and the failure trace omits the
		/// statement text.
		/// </summary>
		public static IDataReader ExecuteQuery(IDbCommand cmd)
		{
			IDataReader result = null;
			lock (fLock)
			{
				try
				{
					if (cmd.Connection.State != ConnectionState.Open)
					{
						cmd.Connection.Open();
						SetPragmas(cmd.Connection);
					}

					result = new DatabaseReader(cmd.Connection, false, cmd, false, cmd.ExecuteReader());
				}
				catch (SQLiteException ex)
				{
					OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Database::ExecuteQuery caused an exception: {0} when executing", ex.Message));
					result = null;
				}
			}

			return result;
		}

		/// <summary>
		/// Executes the given query and returns the first row's first column
		/// </summary>
		/// <typeparam name="T">The return type. All databse types are handled: int, long, string, bool...</typeparam>
		public static T ExecuteScalar<T>(string query, params IDbDataParameter[] parameters)
		{
			// Opens a fresh connection and passes true, so the overload below disposes it once the
			// value has been read.
			return Database.ExecuteScalar<T>(Database.Connection(), true, query, parameters);
		}

		/// <summary>
		/// The using block disposes con on every path when canCloseCon is true; a caller's
		/// connection (canCloseCon false) stays usable after this call. On a SQLiteException the
		/// result is default(T), such as 0 or null.
		/// </summary>
		public static T ExecuteScalar<T>(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters)
		{
			T result = default(T);
			lock (fLock)
			{
				try
				{
					// A using statement accepts null, so when canCloseCon is false nothing is
					// disposed and the caller's con survives. When it is true, con is disposed
					// even if execution throws.
					using (var conn = canCloseCon ? con : null)
					{
						if (con.State != ConnectionState.Open)
						{
							con.Open();
							SetPragmas(con);
						}

						using (var command = con.CreateCommand())
						{
							command.CommandText = query;

							foreach (IDbDataParameter parameter in parameters)
							{
								var copy = command.CreateParameter();
								copy.DbType = parameter.DbType;
								copy.Direction = parameter.Direction;
								copy.ParameterName = parameter.ParameterName;
								copy.Precision = parameter.Precision;
								copy.Scale = parameter.Scale;
								copy.Size = parameter.Size;
								copy.SourceColumn = parameter.SourceColumn;
								copy.SourceVersion = parameter.SourceVersion;
								copy.Value = parameter.Value;
								command.Parameters.Add(copy);
							}

							// The value is cast, not converted, so T must be the runtime type of
							// the returned object: a boxed long cannot come back as int, and a
							// null result cannot become a value type. These throw
							// InvalidCastException or NullReferenceException, which the
							// SQLiteException handler below does not catch.
							result = (T)command.ExecuteScalar();
						}

						// Closes the connection before the using ends; the using then disposes the
						// same connection.
						if (canCloseCon)
						{
							con.Close();
						}
					}
				}
				catch (SQLiteException ex)
				{
					OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Database::ExecuteScalar caused an exception: {0} when executing \"{1}\"", ex.Message, query));
					result = default(T);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns 0 when the setting row or the AppSettings table is missing, because ExecuteQuery
		/// then yields null or an empty reader. Init relies on that 0 to choose InitialSetup. A query
		/// that fails on an existing file (locked, say) reads 0 too; InitialSetup's first create then
		/// fails there and stops Init before its version row is committed. If several rows match,
		/// the last one read wins.
		/// </summary>
		static int GetSchemaVersion()
		{
			// The starting 0 is what a new file reports, since its AppSettings table does not
			// exist yet.
			int version = 0;

			using (var dbLock = new DatabaseLocker())
			{
				using (IDataReader reader = Database.ExecuteQuery("select [Value] from AppSettings where [Name] = 'SchemaVersion';"))
				{
					if (reader != null)
					{
						while (reader.Read())
						{
							// ToString then int.Parse reads the value whatever type the reader
							// returns for it. A value that is not an integer string throws
							// FormatException, which leaves Init.
							version = int.Parse(reader["Value"].ToString());
						}
					}
				}
			}

			return version;
		}

		/// <summary>
		/// Upgrader at key 0, for a file without AppSettings: creates the first three tables and
		/// the version row in one transaction.
		/// </summary>
		static void InitialSetup()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					// Every statement passes false, so the connection stays open across the
					// transaction and a failing statement throws before COMMIT; disposing con at
					// the end of the using leaves the transaction uncommitted. This step uses a
					// deferred BEGIN, which in SQLite takes no write lock until the first create.
					Database.ExecuteNonQuery(con, false, "BEGIN TRANSACTION;");
					Database.ExecuteNonQuery(con, false, "create table AppSettings (" +
							" [Name] varchar(250), " +
							" Type varchar(50), " +
							" [Value] varchar(1024))");

					Database.ExecuteNonQuery(con, false, "create table User (" +
							" Id bigint, " +
							" LastStatusId bigint, " +
							" Name varchar(255), " +
							" ScreenName varchar(255), " +
							" Location varchar(255), " +
							" Description varchar(255), " +
							" ProfileImageURL varchar(255), " +
							" URL varchar(255), " +
							" Protected bool, " +
							" Followers int, " +
							" Friends int, " +
							" CreatedAt date, " +
							" Favourites int, " +
							" UTCOffset int, " +
							" Timezone varchar(255), " +
							" Statuses int, " +
							" Notifications bool, " +
							" Following bool)");

					// Status and User start without uniqueness on Id; the upgrader at key 4
					// rebuilds both with replace-on-conflict.
					Database.ExecuteNonQuery(con, false, "create table Status (" +
							" Id bigint, " +
							" PostedByUserId bigint, " +
							" CreatedAt date, " +
							" Text varchar(200), " +
							" Source varchar(255), " +
							" Truncated bool, " +
							" InReplyToStatusId bigint, " +
							" InReplyToUserId bigint, " +
							" Favourite bool )");

					// Version 1 is inserted here, not updated, because no SchemaVersion row exists
					// before this step. @Type receives typeof(int).Name as a string, and the
					// version itself is the literal 1 in the SQL.
					Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Type], [Value]) select 'SchemaVersion', @Type, 1",
					                         new QueryParameter("@Type", typeof(int).Name, DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT;");
				}
			}
		}

		static void CreateFriendsList()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN TRANSACTION;");
					// With unique on conflict replace, inserting a UserId that already exists
					// replaces the old row instead of failing, so repeated inserts of one friend
					// leave a single row.
					Database.ExecuteNonQuery(con, false, "create table Friend (" +
					                         "	UserId bigint unique on conflict replace " +
					                         ") ");

					// Recording version 2 inside the transaction makes the new table and the
					// version commit together; if COMMIT is never reached, the next Init reads 1
					// again and reruns this step.
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 2, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT;");
				}
			}
		}

		static void CreateFriendsTimeLineStatus()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN TRANSACTION;");
					Database.ExecuteNonQuery(con, false, "create table FriendTimeLineStatus (" +
					                         "	StatusId bigint unique on conflict replace " +
					                         ") ");

					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 3, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT;");
				}
			}
		}

		static void CreateCurrentUserTimeLineStatus()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN TRANSACTION;");
					Database.ExecuteNonQuery(con, false, "create table CurrentUserTimeLineStatus (" +
					                         "	StatusId bigint unique on conflict replace " +
					                         ") ");

					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 4, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT;");
				}
			}
		}

		/// <summary>
		/// Upgrader at key 4: rebuilds Status and User so that a second row with the same Id
		/// replaces the first.
		/// </summary>
		static void CreateStatusUserWithOnConflictReplace()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					// IMMEDIATE takes SQLite's write reservation at BEGIN rather than at the first
					// write, so no other connection can start writing while the tables are
					// rebuilt. Every later upgrader begins the same way.
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					// SQLite's ALTER TABLE cannot add a constraint to an existing column, so the
					// table is rebuilt in four steps: rename, create the new shape, copy the rows,
					// drop the old table. Later Status and User changes repeat this pattern.
					Database.ExecuteNonQuery(con, false, "ALTER TABLE Status RENAME TO OldStatus");
					Database.ExecuteNonQuery(con, false, "create table Status (" +
							" Id bigint unique on conflict replace, " +
							" PostedByUserId bigint, " +
							" CreatedAt date, " +
							" Text varchar(200), " +
							" Source varchar(255), " +
							" Truncated bool, " +
							" InReplyToStatusId bigint, " +
							" InReplyToUserId bigint, " +
							" Favourite bool )");
					// Copying into the new table applies the replace rule: if OldStatus held
					// several rows with one Id, only the one inserted last remains.
					Database.ExecuteNonQuery(con, false, "insert into Status (Id, PostedByUserId, CreatedAt, Text, Source, Truncated, InReplyToStatusId, InReplyToUserId, Favourite) select" +
							"	O.Id, " +
							"		O.PostedByUserId, " +
							"		O.CreatedAt, " +
							"		O.Text, " +
							"		O.Source, " +
							"		O.Truncated, " +
							"		O.InReplyToStatusId, " +
							"		O.InReplyToUserId, " +
							"		O.Favourite from" +
							"	OldStatus O ");
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldStatus");
					// The User rebuild needs the name OldUser to be free, since SQLite's RENAME
					// fails when a table of that name already exists.
					Database.ExecuteNonQuery(con, false, "ALTER TABLE User RENAME TO OldUser");
					Database.ExecuteNonQuery(con, false, "create table User (" +
					                         " Id bigint unique on conflict replace, " +
					                         " LastStatusId bigint, " +
					                         " Name varchar(255), " +
					                         " ScreenName varchar(255), " +
					                         " Location varchar(255), " +
					                         " Description varchar(255), " +
					                         " ProfileImageURL varchar(255), " +
					                         " URL varchar(255), " +
					                         " Protected bool, " +
					                         " Followers int, " +
					                         " Friends int, " +
					                         " CreatedAt date, " +
					                         " Favourites int, " +
					                         " UTCOffset int, " +
					                         " Timezone varchar(255), " +
					                         " Statuses int, " +
					                         " Notifications bool, " +
					                         " Following bool)");
					// Copies all 18 old columns by name into the rebuilt User; as with Status, a
					// duplicate Id leaves only one row.
					Database.ExecuteNonQuery(con, false, "insert into User (Id, LastStatusId, Name, ScreenName, Location, Description, ProfileImageURL, URL, Protected, Followers, Friends, CreatedAt, Favourites, UTCOffset, Timezone, Statuses, Notifications, Following) select" +
							"	O.Id, " +
							"		O.LastStatusId, " +
							"		O.Name, " +
							"		O.ScreenName, " +
							"		O.Location, " +
							"		O.Description, " +
							"		O.ProfileImageURL, " +
							"		O.URL, " +
							"		O.Protected, " +
							"		O.Followers, " +
							"		O.Friends, " +
							"		O.CreatedAt, " +
							"		O.Favourites, " +
							"		O.UTCOffset, " +
							"		O.Timezone, " +
							"		O.Statuses, " +
							"		O.Notifications, " +
							"		O.Following from" +
							"	OldUser O ");
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldUser");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 5, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateMentions()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "create table Mention (" +
					                         "	StatusId bigint unique on conflict replace " +
					                         ") ");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 6, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateDirectMessages()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "create table DirectMessage (" +
					                         "   Id bigint unique on conflict replace, " +
					                         "   SentByUserId bigint, " +
					                         "   RecipientUserId bigint, " +
					                         "   Text varchar(255), " +
					                         "   CreatedAt date " +
					                         ") ");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 7, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateAvatarCacheURL()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "create table AvatarCacheURL (" +
					                         " 	UserId bigint unique on conflict replace, " +
					                         " 	URL varchar(500) " +
					                         ") ");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 8, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		/// <summary>
		/// Upgrader at key 8: replaces the shared Vibrate and PopUp settings with separate boolean
		/// settings for the friends timeline and for mentions.
		/// </summary>
		static void SplitNotificationSettings()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					// Each insert-select reads the old combined setting and writes one boolean
					// row; if the old row is missing, nothing is inserted. FriendsTimeLine
					// settings become 'True' only when the old value was 2, so Vibrate 1 gives
					// FriendsTimeLineVibrate 'False'.
					Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Value], [Type]) select 'FriendsTimeLineVibrate', " +
					                         "       case when Value = 2 then 'True' else 'False' end, " +
					                         "       'Boolean' from " +
					                         "  AppSettings where " +
					                         "  [Name] = @Name",
					                         new QueryParameter("@Name", "Vibrate", DbType.String));
					Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Value], [Type]) select 'FriendsTimeLinePopUp', " +
					                         "       case when Value = 2 then 'True' else 'False' end, " +
					                         "       'Boolean' from " +
					                         "  AppSettings where " +
					                         "  [Name] = @Name",
					                         new QueryParameter("@Name", "PopUp", DbType.String));
					// Mention settings become 'True' for any non-zero old value: Vibrate 0 gives
					// 'False', while 1 and 2 both give 'True'. Together with the lines above, old
					// 2 turns on both settings and old 1 only the mention one.
					Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Value], [Type]) select 'MentionVibrate', " +
					                         "       case when Value = 0 then 'False' else 'True' end, " +
					                         "       'Boolean' from " +
					                         "  AppSettings where " +
					                         "  [Name] = @Name",
					                         new QueryParameter("@Name", "Vibrate", DbType.String));
					Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Value], [Type]) select 'MentionPopUp', " +
					                         "       case when Value = 0 then 'False' else 'True' end, " +
					                         "       'Boolean' from " +
					                         "  AppSettings where " +
					                         "  [Name] = @Name",
					                         new QueryParameter("@Name", "PopUp", DbType.String));
					// The old rows are deleted only after all four inserts, since each
					// insert-select reads them.
					Database.ExecuteNonQuery(con, false, "delete from AppSettings where " +
					                         "  [Name] = @Name ",
					                         new QueryParameter("@Name", "PopUp", DbType.String));
					Database.ExecuteNonQuery(con, false, "delete from AppSettings where " +
					                         "  [Name] = @Name ",
					                         new QueryParameter("@Name", "Vibrate", DbType.String));
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 9, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));
					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}

			// Called only after the transaction has committed and the connection and locker are
			// disposed, so it runs once the new setting rows are in the file.
			AppSettings.Load();
		}

		/// <summary>
		/// Upgrader at key 9: replaces RefreshInterval with one setting for each refreshed list.
		/// </summary>
		static void SplitRefreshSettings()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					// Each of these names receives a copy of RefreshInterval's Value and Type, so
					// every refresh setting starts at the old shared interval.
					string[] newSettings = new string[] { "RefreshFriendsTimeline" , "RefreshFriends", "RefreshMentions", "RefreshReceivedDMs", "RefreshYourPosts" };

					foreach (var setting in newSettings)
					{
						// If RefreshInterval is absent, no rows are inserted; if it appears twice,
						// each new name gets two rows.
						Database.ExecuteNonQuery(con, false, "insert into AppSettings ([Name], [Value], [Type]) select @NewSetting, " +
						                         "       [Value], " +
						                         "       [Type] from " +
						                         "  AppSettings where " +
						                         "  [Name] = @OldSetting",
						                         new QueryParameter("@NewSetting", setting, DbType.String),
						                         new QueryParameter("@OldSetting", "RefreshInterval", DbType.String));
					}

					// Deleted only after the loop, because each insert-select above reads this
					// row.
					Database.ExecuteNonQuery(con, false, "delete from AppSettings where " +
					                         "  [Name] = @Name ",
					                         new QueryParameter("@Name", "RefreshInterval", DbType.String));
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 10, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}

			// As in SplitNotificationSettings, this runs only after the new rows have committed
			// and the connection is disposed.
			AppSettings.Load();
		}

		static void CreateNotifiedStatus()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "create table NotifiedStatus (" +
					                         "	StatusId bigint unique on conflict replace " +
					                         ") ");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 11, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateGeoVerifiedLanguageContributorsUserFields()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "ALTER TABLE User RENAME TO OldUser");
					// The four new columns come from a rebuild. The copy below lists only the old
					// columns, so existing users get NULL in GeoEnabled, Verified, Language and
					// ContributorsEnabled.
					Database.ExecuteNonQuery(con, false, "create table User (" +
					                         " Id bigint unique on conflict replace, " +
					                         " LastStatusId bigint, " +
					                         " Name varchar(255), " +
					                         " ScreenName varchar(255), " +
					                         " Location varchar(255), " +
					                         " Description varchar(255), " +
					                         " ProfileImageURL varchar(255), " +
					                         " URL varchar(255), " +
					                         " Protected bool, " +
					                         " Followers int, " +
					                         " Friends int, " +
					                         " CreatedAt date, " +
					                         " Favourites int, " +
					                         " UTCOffset int, " +
					                         " Timezone varchar(255), " +
					                         " Statuses int, " +
					                         " Notifications bool, " +
					                         " Following bool, " +
					                         " GeoEnabled bool, " +
					                         " Verified bool, " +
					                         " Language varchar(255), " +
					                         " ContributorsEnabled bool )");
					Database.ExecuteNonQuery(con, false, "insert into User (Id, LastStatusId, Name, ScreenName, Location, Description, ProfileImageURL, URL, Protected, Followers, Friends, CreatedAt, Favourites, UTCOffset, Timezone, Statuses, Notifications, Following) select" +
							"	O.Id, " +
							"		O.LastStatusId, " +
							"		O.Name, " +
							"		O.ScreenName, " +
							"		O.Location, " +
							"		O.Description, " +
							"		O.ProfileImageURL, " +
							"		O.URL, " +
							"		O.Protected, " +
							"		O.Followers, " +
							"		O.Friends, " +
							"		O.CreatedAt, " +
							"		O.Favourites, " +
							"		O.UTCOffset, " +
							"		O.Timezone, " +
							"		O.Statuses, " +
							"		O.Notifications, " +
							"		O.Following from" +
							"	OldUser O ");
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldUser");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 12, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateRetweetedGeoStatusFields()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "ALTER TABLE Status RENAME TO OldStatus");
					// Adds RetweetedStatusId, Geo, Coordinated and Place; the upgrader at key 14
					// changes the name Coordinated to Coordinates.
					Database.ExecuteNonQuery(con, false, "create table Status (" +
					                         " Id bigint unique on conflict replace, " +
					                         " PostedByUserId bigint, " +
					                         " CreatedAt date, " +
					                         " Text varchar(200), " +
					                         " Source varchar(255), " +
					                         " Truncated bool, " +
					                         " InReplyToStatusId bigint, " +
					                         " InReplyToUserId bigint, " +
					                         " Favourite bool, " +
					                         " RetweetedStatusId bigint, " +
					                         " Geo varchar(255), " +
					                         " Coordinated varchar(255), " +
					                         " Place varchar(255) )");
					// Existing rows get -1 for RetweetedStatusId and empty strings for the three
					// text columns, not NULL.
					Database.ExecuteNonQuery(con, false, "insert into Status (Id, PostedByUserId, CreatedAt, Text, Source, Truncated, InReplyToStatusId, InReplyToUserId, Favourite, RetweetedStatusId, Geo, Coordinated, Place) select" +
					                         "	O.Id, " +
					                         "		O.PostedByUserId, " +
					                         "		O.CreatedAt, " +
					                         "		O.Text, " +
					                         "		O.Source, " +
					                         "		O.Truncated, " +
					                         "		O.InReplyToStatusId, " +
					                         "		O.InReplyToUserId, " +
					                         "		O.Favourite, " +
					                         "       -1, " +
					                         "       '', " +
					                         "       '', " +
					                         "       '' from" +
					                         "	OldStatus O ");
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldStatus");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 13, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateRetweetsToMe()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "create table RetweetToMe (" +
					                         "	StatusId bigint unique on conflict replace " +
					                         ") ");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 14, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void RenameCoordinatedToCoordinates()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "ALTER TABLE Status RENAME TO OldStatus");
					Database.ExecuteNonQuery(con, false, "create table Status (" +
					                         " Id bigint unique on conflict replace, " +
					                         " PostedByUserId bigint, " +
					                         " CreatedAt date, " +
					                         " Text varchar(200), " +
					                         " Source varchar(255), " +
					                         " Truncated bool, " +
					                         " InReplyToStatusId bigint, " +
					                         " InReplyToUserId bigint, " +
					                         " Favourite bool, " +
					                         " RetweetedStatusId bigint, " +
					                         " Geo varchar(255), " +
					                         " Coordinates varchar(255), " +
					                         " Place varchar(255) )");
					// Each CASE turns a NULL carried over into the same default the previous step
					// used, -1 or an empty string; otherwise the old Coordinated value moves into
					// Coordinates unchanged.
					Database.ExecuteNonQuery(con, false, "insert into Status (Id, PostedByUserId, CreatedAt, Text, Source, Truncated, InReplyToStatusId, InReplyToUserId, Favourite, RetweetedStatusId, Geo, Coordinates, Place) select" +
					                         "	O.Id, " +
					                         "		O.PostedByUserId, " +
					                         "		O.CreatedAt, " +
					                         "		O.Text, " +
					                         "		O.Source, " +
					                         "		O.Truncated, " +
					                         "		O.InReplyToStatusId, " +
					                         "		O.InReplyToUserId, " +
					                         "		O.Favourite, " +
					                         "       CASE WHEN O.RetweetedStatusId IS NULL THEN -1 ELSE O.RetweetedStatusId END, " +
					                         "       CASE WHEN O.Geo IS NULL THEN '' ELSE O.Geo END, " +
					                         "       CASE WHEN O.Coordinated IS NULL THEN '' ELSE O.Coordinated END, " +
					                         "       CASE WHEN O.Place IS NULL THEN '' ELSE O.Place END from" +
					                         "	OldStatus O ");
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldStatus");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 15, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		/// <summary>
		/// Upgrader at key 15: replaces Geo and Coordinates in Status with numeric Latitude and
		/// Longitude parsed from Geo.
		/// </summary>
		static void SplitCoordinatesIntoLongitudeAndLatitude()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					Database.ExecuteNonQuery(con, false, "ALTER TABLE Status RENAME TO OldStatus");
					// Geo and Coordinates are gone from the new shape. Latitude and Longitude are
					// filled in the two passes below, and Coordinates values are not carried over.
					Database.ExecuteNonQuery(con, false, "create table Status (" +
					                         " Id bigint unique on conflict replace, " +
					                         " PostedByUserId bigint, " +
					                         " CreatedAt date, " +
					                         " Text varchar(200), " +
					                         " Source varchar(255), " +
					                         " Truncated bool, " +
					                         " InReplyToStatusId bigint, " +
					                         " InReplyToUserId bigint, " +
					                         " Favourite bool, " +
					                         " RetweetedStatusId bigint, " +
					                         " Latitude float, " +
					                         " Longitude float, " +
					                         " Place varchar(255) )");
					// First pass: rows whose Geo is NULL or empty are copied with NULL Latitude
					// and Longitude. The second pass handles the rest row by row, because Geo is
					// parsed in C#.
					Database.ExecuteNonQuery(con, false, "insert into Status (Id, PostedByUserId, CreatedAt, Text, Source, Truncated, InReplyToStatusId, InReplyToUserId, Favourite, RetweetedStatusId, Latitude, Longitude, Place) select" +
					                         "	O.Id, " +
					                         "		O.PostedByUserId, " +
					                         "		O.CreatedAt, " +
					                         "		O.Text, " +
					                         "		O.Source, " +
					                         "		O.Truncated, " +
					                         "		O.InReplyToStatusId, " +
					                         "		O.InReplyToUserId, " +
					                         "		O.Favourite, " +
					                         "       CASE WHEN O.RetweetedStatusId IS NULL THEN -1 ELSE O.RetweetedStatusId END, " +
					                         "       null, " +
					                         "       null, " +
					                         "       CASE WHEN O.Place IS NULL THEN '' ELSE O.Place END from" +
					                         "	OldStatus O where " +
					                         " ifnull(O.Geo, '') == ''");

					// Prepared once with the three parameters that change per row; the loop
					// reaches the copies of these SQLiteParameters by name through the command's
					// indexer.
					using (var command = Database.PrepareCommand(con,
					                                    "insert into Status (Id, PostedByUserId, CreatedAt, Text, Source, Truncated, InReplyToStatusId, InReplyToUserId, Favourite, RetweetedStatusId, Latitude, Longitude, Place) select" +
					                                    "	O.Id, " +
					                                    "		O.PostedByUserId, " +
					                                    "		O.CreatedAt, " +
					                                    "		O.Text, " +
					                                    "		O.Source, " +
					                                    "		O.Truncated, " +
					                                    "		O.InReplyToStatusId, " +
					                                    "		O.InReplyToUserId, " +
					                                    "		O.Favourite, " +
					                                    "       CASE WHEN O.RetweetedStatusId IS NULL THEN -1 ELSE O.RetweetedStatusId END, " +
					                                    "       @Latitude, " +
					                                    "       @Longitude, " +
					                                    "       CASE WHEN O.Place IS NULL THEN '' ELSE O.Place END from" +
					                                    "	OldStatus O where " +
					                                    "  O.Id = @Id",
					                                    new SQLiteParameter("@Latitude", DbType.Decimal),
					                                    new SQLiteParameter("@Longitude", DbType.Decimal),
					                                    new SQLiteParameter("@Id", DbType.Int64)))
					{
						// The reader and the prepared insert share con, which stays open because
						// false is passed. The reader selects exactly the rows that the first pass
						// skipped.
						using (var reader = Database.ExecuteQuery(con,
						                                         false,
						                                         "select" +
						                                         "	O.Id, " +
						                                         "		O.Geo from" +
						                                         "	OldStatus O where " +
						                                         " ifnull(O.Geo, '') != ''"))
						{
							while (reader.Read())
							{
								// The select excludes NULL and empty Geo, so this cast does not
								// meet DBNull; the empty check below is a second guard.
								string geo = (string)reader["Geo"];
								float? lat = null, lon = null;

								// Geo must contain a space; Split(' ') then takes the first part
								// as latitude and the second as longitude and ignores any further
								// parts. E.g. "51.5 -0.12" gives lat 51.5 and lon -0.12. Text that
								// float.Parse rejects throws FormatException out of Init, and
								// disposing con leaves the transaction uncommitted.
								if (!string.IsNullOrEmpty(geo) && geo.IndexOf(' ') > -1)
								{
									var components = geo.Split(' ');
									lat = float.Parse(components[0]);
									lon = float.Parse(components[1]);
								}

								// A Geo without a space still gets a Status row, with both
								// coordinates set to NULL through DBNull.Value.
								if (lat != null && lon != null)
								{
									command["@Latitude"].Value = (float)lat;
									command["@Longitude"].Value = (float)lon;
								}
								else
								{
									command["@Latitude"].Value = DBNull.Value;
									command["@Longitude"].Value = DBNull.Value;
								}

								// Id picks the single OldStatus row that the insert copies; the
								// cast requires the reader to return Id as a long.
								command["@Id"].Value = (long)reader["Id"];

								// Runs directly on the prepared command, outside fLock and without
								// the Locked retry, and nothing here catches what it raises, so a
								// failure ends the upgrade.
								command.ExecuteNonQuery();
							}
						}
					}
					
					// The reader and command usings have ended, so no statement on con is still
					// reading OldStatus; SQLite can refuse to drop a table that a pending
					// statement is reading.
					Database.ExecuteNonQuery(con, false, "DROP TABLE OldStatus");
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", 16, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}

		static void CreateNotifiedMessages()
		{
			using (var dbLock = new DatabaseLocker())
			{
				using (var con = Database.Connection())
				{
					Database.ExecuteNonQuery(con, false, "BEGIN IMMEDIATE TRANSACTION");
					// Same replace-on-duplicate single-column shape as Friend and Mention, keyed
					// on the direct message id.
					Database.ExecuteNonQuery(con, false, "create table NotifiedDirectMessage (" +
					                         "	DirectMessageId bigint unique on conflict replace " +
					                         ") ");
					// Writes kSchemaVersion instead of a literal 17, so raising kSchemaVersion
					// also raises what this step records. With kSchemaVersion at 18, a file at 16
					// would jump straight to 18, and Init would never call an upgrader at key 17.
					Database.ExecuteNonQuery(con, false, "update AppSettings set " +
					                         "		[Value] = @Value where" +
					                         "	[Name] = @Name",
					                         new QueryParameter("@Value", kSchemaVersion, DbType.Int32),
					                         new QueryParameter("@Name", "SchemaVersion", DbType.String));

					Database.ExecuteNonQuery(con, false, "COMMIT TRANSACTION");
				}
			}
		}
		
		static void SetPragmas(IDbConnection con)
		{
			// journal_mode MEMORY keeps the rollback journal in RAM, repeating the Journal Mode
			// already set in kConnection; temp_store MEMORY does the same for temporary tables and
			// indices; a positive cache_size counts pages.
			Database.ExecuteNonQuery(con, false, "PRAGMA journal_mode = MEMORY");
			Database.ExecuteNonQuery(con, false, "PRAGMA temp_store = MEMORY");
			Database.ExecuteNonQuery(con, false, "PRAGMA cache_size = 300");
		}
	}
}
