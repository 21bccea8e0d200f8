/*
 * Answers whether a direct message's Id is already in the DirectMessage table. With preload on,
 * the constructor reads every Id once under the factory lock, and Exists checks that in-memory
 * list. Without preload, each Exists call runs its own parameterised query under the lock. Nothing
 * in this class adds to the list after construction.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using System.Data;

namespace Twaddle.Common.Relationship.Database
{
  /// <summary>
  /// Given an IDatabaseFactory, stores and retrieves details of direct messages in a database,
  /// using the Repository Pattern.
  /// </summary>
  public class DirectMessage : IRelationshipManager<IDirectMessage>
  {
    private IDatabaseFactory fDBFactory;
    private bool fPreload;
    /// <summary>
    /// Holds the Ids read at construction when preloading, and stays empty otherwise.
    /// </summary>
    private List<Int64> fMessages = new List<Int64>();

    /// <summary>
    /// Default constructor
    /// </summary>
    public DirectMessage(IDatabaseFactory dbFactory)
      : this(dbFactory, false)
    {
    }

    public DirectMessage(IDatabaseFactory dbFactory, bool preload)
    {
      fDBFactory = dbFactory;
      fPreload = preload;
      
      if (preload)
      {
        using (IDisposable dbLock = fDBFactory.Lock())
        using (IDbConnection connection = fDBFactory.Connection())
        using (IDataReader reader = fDBFactory.ExecuteQuery(connection, false, "select Id from   DirectMessage "))
        {
          if (reader != null)
          {
            while (reader.Read())
            {
              // The cast needs the Id column to come back as a boxed Int64, or it throws
              // InvalidCastException.
              fMessages.Add((Int64)reader["Id"]);
            }
          }
        }
      }
    }

    #region IRelationshipManager Members

    public bool Exists(IDirectMessage item)
    {
      bool result = false;
      if (fPreload)
      {
        // Contains scans the list one entry at a time, so each check takes longer as the table
        // grows.
        result = fMessages.Contains(item.Id);
      }
      else
      {
        using (IDisposable dbLock = fDBFactory.Lock())
        using (IDbConnection connection = fDBFactory.Connection())
        using (IDataReader reader = fDBFactory.ExecuteQuery(connection, false, "select 'true' as [Exists] from   DirectMessage where  Id = @Id ", fDBFactory.CreateParameter("@Id", item.Id, System.Data.DbType.Int64)))
        {
          // A null reader counts as no rows, so result stays false.
          if (reader != null)
          {
            while (reader.Read())
            {
              // Each matching row carries the literal 'true'. With no match, result keeps its
              // false default.
              result = Boolean.Parse(reader["Exists"].ToString());
            }
          }
        }
      }
      return result;
    }

    public void Create(IDirectMessage item)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void Destroy(IDirectMessage item)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void BulkCreate(IDirectMessage[] items)
    {
      throw new Exception("The method or operation is not implemented.");
    }
    #endregion
  }
}
