/*
 * Keeps application settings as a process-wide key/value store: a static dictionary guarded by one
 * lock and persisted to the AppSettings database table. Load replaces the dictionary with the
 * table's rows and turns Int32, Int64 and Boolean text back into typed values. Save rewrites the
 * table from the dictionary inside one transaction, and both leave the SchemaVersion row alone.
 * Set stores a value and raises SettingsChanged only when it differs from the stored one, while
 * InitialLoad raises it for every loaded key. AppSettingsBridge exposes the same static store
 * through IAppSettings, so bridge users and direct static callers share one state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Twaddle.Interface;

namespace Twaddle.UI
{
    /// <summary>
    /// All state is static and the private constructor prevents instances, so callers use the
    /// static members or a bridge from Bridge().
    /// </summary>
    public sealed class AppSettings
    {
        private AppSettings() {}

        /// <summary>
        /// Each call returns a new bridge, but every bridge forwards to the same static dictionary
        /// and event, so a bridge never holds settings of its own.
        /// </summary>
        public static Interface.IAppSettings Bridge()
        {
            return new AppSettingsBridge();
        }

        #region AppSettingsHandlers

        /// <summary>
        /// For a key seen for the first time, oldValue is default of that type (0 for Int32, null
        /// for a string). During InitialLoad it is null.
        /// </summary>
        public delegate void SettingsChangedHandler(
            string key,
            Type type,
            object oldValue);

        public static event SettingsChangedHandler SettingsChanged;
        
        #endregion

        #region Variable Declarations

        private static object fLock = new object();
        /// <summary>
        /// Values are stored boxed. After Load they are Int32, Int64, Boolean or string. After Set
        /// they keep whatever type was passed.
        /// </summary>
        private static Dictionary<String, object> fSettings =
            new Dictionary<String, object>();

        #endregion

        #region Class Methods

        public static T Get<T>(string key)
        {
            return Get<T>(key, default(T));
        }

        /// <summary>
        /// An absent key yields defaultValue, but a present key is cast to T, so a mismatched type
        /// throws InvalidCastException instead of falling back. Unboxing needs the exact type:
        /// Get&lt;long&gt; on a stored Int32 throws, and a value saved as Double comes back from
        /// Load as a string, so Get&lt;double&gt; on it throws too.
        /// </summary>
        public static T Get<T>(string key, T defaultValue)
        {
            T result = defaultValue;
            lock (fLock)
            {
                if (fSettings.ContainsKey(key))
                {
                    result = (T)fSettings[key];
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the keys under fLock, so a Set or Load on another thread cannot change them
        /// while they are read.
        /// </summary>
        public static ICollection<String> Keys()
        {
            // make a copy so that the caller cannot manipulate ours
            List<String> keys = new List<string>();
            lock (fLock)
            {
                foreach (String key in fSettings.Keys)
                {
                    keys.Add(key);
                }
            }
            return keys;
        }

        /// <summary>
        /// A new key always counts as changed, with default(T) reported as the old value. Otherwise
        /// T's own Equals decides, so Set("Count", 5) called twice raises the event once.
        /// </summary>
        public static void Set<T>(string key, T value)
            where T : IEquatable<T>
        {
            bool changed = true;
            T oldValue = default(T);

            lock (fLock)
            {
                if (fSettings.ContainsKey(key))
                {
                    oldValue = (T)fSettings[key];
                    changed = !oldValue.Equals(value);
                }
                // The value is stored even when it is equal, which replaces the boxed instance.
                fSettings[key] = value;
            }

            // only invoke this if we have changed values
            if (changed)
            {
                // The event is raised after the lock is released, so a slow handler does not hold
                // fLock against other threads. The type reported is typeof(T) from this call.
                OnSettingsChanged(key, oldValue);
            }
        }

        /// <summary>
        /// The whole rewrite runs under fLock, so no Set or Load can change the dictionary while
        /// rows are written.
        /// </summary>
        public static void Save()
        {
            lock (fLock)
            {
                using (DatabaseLocker dbLock = new DatabaseLocker())
                {
                    using (IDbConnection cn = Database.Connection())
                    {
                        // BEGIN IMMEDIATE takes the SQLite write lock up front, so the delete and
                        // all inserts commit as one unit, and the delete spares the SchemaVersion
                        // row.
                        Database.ExecuteNonQuery(cn, false, @"BEGIN IMMEDIATE TRANSACTION");
                        Database.ExecuteNonQuery(
                            cn, false,
                            "delete from AppSettings where\tName != @SchemaVersion ",
                            new Database.QueryParameter("@SchemaVersion", "SchemaVersion", DbType.String));
                        foreach (string key in fSettings.Keys)
                        {
                            object value = fSettings[key];
                            // Each value is written as its runtime type name and its ToString
                            // text: an Int32 5 becomes ("Int32", "5") and a bool true becomes
                            // ("Boolean", "True"). Load relies on these exact names to restore the
                            // type.
                            Database.ExecuteNonQuery(
                                cn, false,
                                "insert into AppSettings (\t\tName, \t\tType, \t\tValue) select\t@Name, \t\t@Type, \t\t@Value ",
                                new Database.QueryParameter("@Name", key, DbType.String),
                                new Database.QueryParameter("@Type", value.GetType().Name, DbType.String),
                                new Database.QueryParameter("@Value", value.ToString(), DbType.String));
                        }
                        Database.ExecuteNonQuery(cn, false, @"COMMIT TRANSACTION");
                    }
                }
            }
        }

        /// <summary>
        /// Raises a change for every loaded key with a null old value, so listeners can set up
        /// their initial state. The keys are a copy, so a listener may call Set.
        /// </summary>
        public static void InitialLoad()
        {
            Load();
            foreach (string key in Keys())
            {
                // Each key comes from Keys(), so Get finds it, and listeners receive the runtime
                // type of the stored value, such as Int32 or String.
                OnSettingsChanged(key, Get<object>(key).GetType(), null);
            }
        }

        public static void Load()
        {
            lock (fLock)
            {
                // The dictionary is cleared before reading. Keys set in memory but absent from the
                // table are lost, and an exception partway through leaves only the rows read so
                // far.
                fSettings.Clear();
                using (DatabaseLocker dbLock = new DatabaseLocker())
                {
                    using (IDbConnection cn = Database.Connection())
                    {
                        Database.ExecuteNonQuery(cn, false, @"BEGIN TRANSACTION;");
                        using (IDataReader reader = Database.ExecuteQuery(
                            cn, false,
                            "select\t[Name], \t\t[Type], \t\t[Value] from\tAppSettings where\tName != @SchemaVersion",
                            new Database.QueryParameter("@SchemaVersion", "SchemaVersion", DbType.String)))
                        {
                            // A null reader leaves the store empty.
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    string name = reader["Name"].ToString();
                                    string type = reader["Type"].ToString();
                                    object value = reader["Value"].ToString();
                                    // Only these three names are converted, so any other saved
                                    // type, such as String or Double, stays as its stored text. A
                                    // malformed number or flag makes Parse throw out of Load.
                                    switch (type)
                                    {
                                        case "Int32":
                                            value = Int32.Parse(value.ToString());
                                            break;

                                        case "Int64":
                                            value = Int64.Parse(value.ToString());
                                            break;

                                        case "Boolean":
                                            value = Boolean.Parse(value.ToString());
                                            break;
                                    }
                                    // Indexer assignment means that if two rows share a Name, the
                                    // last one read wins.
                                    fSettings[name] = value;
                                }
                            }
                        }
                        Database.ExecuteNonQuery(cn, false, @"COMMIT;");
                    }
                }
            }
        }

        /// <summary>
        /// True before anything is loaded or set, or when the table held nothing but SchemaVersion.
        /// </summary>
        public static bool IsEmpty
        {
            get { return fSettings.Count == 0; }
        }
 
        #endregion

        #region Private

        /// <summary>
        /// Set uses this form, which reports the compile-time T. The overload below takes an
        /// explicit Type, which InitialLoad fills from each value's runtime type.
        /// </summary>
        private static void OnSettingsChanged<T>(string key, T oldValue)
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(key, typeof(T), oldValue);
            }
        }

        private static void OnSettingsChanged(string key, Type type, object value)
        {
            if (SettingsChanged != null)
            {
                SettingsChanged(key, type, value);
            }
        }

        #endregion


        #region Internal Class

        /// <summary>
        /// Passes every call through to the static store, its SettingsChanged event included.
        /// </summary>
        public class AppSettingsBridge
            : IAppSettings
        {
            #region Event Handlers

            /// <summary>
            /// Adding wraps the interface's handler in this class's delegate type, so a bridge
            /// subscriber is invoked by the static event just like a direct subscriber.
            /// </summary>
            public event AppSettingsHandlers.SettingsChangedHandler SettingsChanged
            {
                add { AppSettings.SettingsChanged += new SettingsChangedHandler(value); }
                remove { AppSettings.SettingsChanged -= new SettingsChangedHandler(value); }
            }

            #endregion

            #region Interface Members

            public T Get<T>(string key)
            {
                return AppSettings.Get<T>(key);
            }

            public T Get<T>(string key, T defaultValue)
            {
                return AppSettings.Get<T>(key, defaultValue);
            }

            public ICollection<String> Keys
            {
                // Each read returns a fresh copy, so two reads give two separate lists.
                get { return AppSettings.Keys(); }
            }

            public void Set<T>(string key, T value)
                where T : IEquatable<T>
            {
                AppSettings.Set<T>(key, value);
            }

            public void Save()
            {
                AppSettings.Save();
            }

            public void Load()
            {
                AppSettings.Load();
            }

            public bool IsEmpty
            {
                get { return AppSettings.IsEmpty; }
            }
            #endregion
        }
        #endregion
    }
}
