/*
 * Wraps an IDataReader so that closing or disposing it also releases the command and connection
 * behind it, each only when the matching flag was set at construction. Every data member forwards
 * straight to the inner reader; Close and Dispose are the only members that do more. Both take the
 * same order, reader first, then command, then connection. A consumer can thus end the whole query
 * through the one object it was handed.
 */
using System;
using System.Data;

namespace Twaddle.UI
{
  public sealed class DatabaseReader : IDataReader
    {
        IDbConnection fConnection;
        /// <summary>
        /// When false, Close leaves the connection open and Dispose leaves it undisposed.
        /// </summary>
        bool fCanCloseConnection;
        IDbCommand fCommand;
        bool fDisposeCommand;
        IDataReader fReader;

        /// <summary>
        /// Defaults disposeCommand to true, so this overload always takes over disposal of the
        /// command.
        /// </summary>
        public DatabaseReader(IDbConnection connection, bool canCloseConnection, IDbCommand command, IDataReader reader)
            : this(connection, canCloseConnection, command, true, reader)
        {}

        public DatabaseReader(IDbConnection connection, bool canCloseConnection, IDbCommand command, bool disposeCommand, IDataReader reader)
        {
            fConnection = connection;
            fCanCloseConnection = canCloseConnection;
            fCommand = command;
            fDisposeCommand = disposeCommand;
            fReader = reader;
        }

        #region IDataReader Members

        public void Close()
        {
          // The reader is closed before the command is disposed and the connection closed, since
          // it reads through both.
          fReader.Close();
          if(fDisposeCommand)
            fCommand.Dispose();
          // Close only closes the connection; Dispose disposes it instead.
          if(fCanCloseConnection)
            fConnection.Close();
        }

        public int Depth
        {
          get { return fReader.Depth; }
        }

        public DataTable GetSchemaTable()
        {
          return fReader.GetSchemaTable();
        }

        public bool IsClosed
        {
          get { return fReader.IsClosed; }
        }

        public bool NextResult()
        {
          return fReader.NextResult();
        }

        public bool Read()
        {
          // Advances the inner reader; the wrapper keeps no row state of its own, so every getter
          // below reads whatever row the inner reader is on.
          return fReader.Read();
        }

        public int RecordsAffected
        {
          get { return fReader.RecordsAffected; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the inner reader and, as the two flags allow, the command and connection; what
        /// happens when Close already ran is left to each wrapped object's own Dispose.
        /// </summary>
        public void Dispose()
        {
          Dispose(true);
        }

        #endregion

        public int FieldCount
        { 
          get { return fReader.FieldCount; }
        }

        public bool GetBoolean(int i)
        {
          return fReader.GetBoolean(i);
        }

        public byte GetByte(int i)
        {
          return fReader.GetByte(i);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
          return fReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        public char GetChar(int i)
        {
          return fReader.GetChar(i);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
          return fReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        public IDataReader GetData(int i)
        {
          return fReader.GetData(i);
        }

        public string GetDataTypeName(int i)
        {
          return fReader.GetDataTypeName(i);
        }

        public System.DateTime GetDateTime(int i)
        {
          return fReader.GetDateTime(i);
        }

        public decimal GetDecimal(int i)
        {
          return fReader.GetDecimal(i);
        }

        public double GetDouble(int i)
        {
          return fReader.GetDouble(i);
        }

        public Type GetFieldType(int i)
        {
          return fReader.GetFieldType(i);
        }

        public float GetFloat(int i)
        {
          return fReader.GetFloat(i);
        }

        public Guid GetGuid(int i)
        {
          return fReader.GetGuid(i);
        }

        public short GetInt16(int i)
        {
          return fReader.GetInt16(i);
        }

        public int GetInt32(int i)
        {
          return fReader.GetInt32(i);
        }

        public long GetInt64(int i)
        {
          return fReader.GetInt64(i);
        }

        public string GetName(int i)
        {
          return fReader.GetName(i);
        }

        public int GetOrdinal(string name)
        {
          return fReader.GetOrdinal(name);
        }

        public string GetString(int i)
        {
          return fReader.GetString(i);
        }

        public object GetValue(int i)
        {
          return fReader.GetValue(i);
        }

        public int GetValues(object[] values)
        {
          return fReader.GetValues(values);
        }

        public bool IsDBNull(int i)
        {
          return fReader.IsDBNull(i);
        }

        /// <summary>
        /// Name and ordinal lookups resolve against the inner reader's columns, under its own rules
        /// for unknown names or out-of-range indices.
        /// </summary>
        public object this[string name]
        {
          get { return fReader[name]; }
        }

        public object this[int i]
        {
          get { return fReader[i]; }
        }

        /// <summary>
        /// The reader goes first, then the command and connection as their flags allow. There is
        /// no finalizer: the reader, command and connection it holds may already be finalized, so
        /// an abandoned reader leaves them to their own clean-up.
        /// </summary>
        void Dispose(bool disposing)
        {
          fReader.Dispose();
          if(fDisposeCommand)
            fCommand.Dispose();
          if(fCanCloseConnection)
            fConnection.Dispose();
        }
    }
}
