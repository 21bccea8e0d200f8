using System;
using System.Data;

namespace Twaddle.Interface
{
	/// <summary>
	/// Access to the program's database. Hold Lock() around any use of a connection.
	/// </summary>
	public interface IDatabaseFactory : IDependency
	{
		IDisposable Lock();
		IDbConnection Connection();
		ITypedDbCommand PrepareCommand(IDbConnection con, string text, params IDbDataParameter[] parameters);

		int ExecuteNonQuery(string query, params IDbDataParameter[] parameters);
		int ExecuteNonQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters);
		int ExecuteNonQuery(IDbCommand cmd);

		IDataReader ExecuteQuery(string query, params IDbDataParameter[] parameters);
		IDataReader ExecuteQuery(IDbConnection con, bool canCloseCon, string query, params IDbDataParameter[] parameters);
		IDataReader ExecuteQuery(IDbCommand cmd);

		IDbDataParameter CreateParameter(string name, object value, DbType type);
		IDbDataParameter CreateParameter(string name, DbType type);
	}

	/// <summary>
	/// A prepared command whose parameters are found by name.
	/// </summary>
	public interface ITypedDbCommand : IDbCommand
	{
		IDbDataParameter this[string name] { get; }
	}
}
