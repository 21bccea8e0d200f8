/*
 * Wraps one SQLite command behind ITypedDbCommand and forwards each IDbCommand member to it
 * unchanged. It adds a by-name indexer over the parameters, so a caller can add parameters once,
 * prepare the statement, and then set new values through the indexer before each run.
 */
using System.Data;
using System.Data.SQLite;

namespace Twaddle.UI
{
	/// <summary>
	/// A SQLite command whose parameters are reached by name, so a prepared statement can be run
	/// again with new values.
	/// </summary>
	public class DatabaseCommand : Twaddle.Interface.ITypedDbCommand
	{
		/// <summary>
		/// Created with no connection and no command text, so Connection and CommandText must be
		/// set before Prepare or any Execute call.
		/// </summary>
		private IDbCommand fCommand = new SQLiteCommand();

		public IDbDataParameter this[string name]
		{
			// Returns the parameter object itself, so assigning its Value changes what the next
			// execution binds; the name must match a parameter already added to Parameters.
			get { return (IDbDataParameter)fCommand.Parameters[name]; }
		}

		public IDbConnection Connection
		{
			get { return fCommand.Connection; }
			set { fCommand.Connection = value; }
		}

		public IDbTransaction Transaction
		{
			get { return fCommand.Transaction; }
			set { fCommand.Transaction = value; }
		}

		public string CommandText
		{
			get { return fCommand.CommandText; }
			set { fCommand.CommandText = value; }
		}

		public int CommandTimeout
		{
			get { return fCommand.CommandTimeout; }
			set { fCommand.CommandTimeout = value; }
		}

		public CommandType CommandType
		{
			get { return fCommand.CommandType; }
			set { fCommand.CommandType = value; }
		}

		public IDataParameterCollection Parameters
		{
			get { return fCommand.Parameters; }
		}

		public UpdateRowSource UpdatedRowSource
		{
			get { return fCommand.UpdatedRowSource; }
			set { fCommand.UpdatedRowSource = value; }
		}

		public void Cancel()
		{
			fCommand.Cancel();
		}

		public IDbDataParameter CreateParameter()
		{
			return fCommand.CreateParameter();
		}

		public int ExecuteNonQuery()
		{
			return fCommand.ExecuteNonQuery();
		}

		public IDataReader ExecuteReader()
		{
			return fCommand.ExecuteReader();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return fCommand.ExecuteReader(behavior);
		}

		public object ExecuteScalar()
		{
			return fCommand.ExecuteScalar();
		}

		public void Prepare()
		{
			fCommand.Prepare();
		}

		public void Dispose()
		{
			fCommand.Dispose();
		}
	}
}
