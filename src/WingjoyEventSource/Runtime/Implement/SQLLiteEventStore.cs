using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CatLib;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using UnityEngine;
using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Implement
{
    /// <summary>
    /// SQLite事件存储
    /// The save file, a SQLite database in Application.persistentDataPath. It holds worlds (one life each): for the
    /// current world the journal of its events and the last saved state of its aggregates, which the repository
    /// reads back on load.
    /// </summary>
    public class SQLLiteEventStore : IEventStore, IDisposable
    {
        private const string CurrentWorldKey = "CurrentWorldID";

        private const string LastWorldKey = "LastWorldID";

        private SqliteConnection m_Connection;

        /// <summary>The path of the save database.</summary>
        public static string SaveDBPath => Path.Combine(Application.persistentDataPath, "LifeEvents.db");

        /// <summary>The world the store reads and writes; 0 while there is none.</summary>
        public int CurrentWorldID { get; private set; }

        public SQLLiteEventStore()
        {
            InitClient();
        }

        /// <summary>Opens the save database (making its tables the first time) and reads which world is current.</summary>
        public void InitClient()
        {
            if (m_Connection != null)
            {
                return;
            }
            // No pooling: once released, the file is free to be mailed or deleted.
            m_Connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = SaveDBPath,
                Pooling = false,
            }.ToString());
            m_Connection.Open();
            Execute(null, "CREATE TABLE IF NOT EXISTS Meta (Key TEXT PRIMARY KEY, Value TEXT NOT NULL)");
            Execute(null, "CREATE TABLE IF NOT EXISTS Worlds (WorldID INTEGER PRIMARY KEY, SavedTime TEXT NOT NULL)");
            Execute(null, "CREATE TABLE IF NOT EXISTS States (WorldID INTEGER NOT NULL, Key TEXT NOT NULL, Type TEXT NOT NULL, Data TEXT NOT NULL, PRIMARY KEY (WorldID, Key))");
            Execute(null, "CREATE TABLE IF NOT EXISTS Events (Seq INTEGER PRIMARY KEY AUTOINCREMENT, WorldID INTEGER NOT NULL, AggregateID INTEGER NOT NULL, Type TEXT NOT NULL, Data TEXT NOT NULL)");
            CurrentWorldID = ReadMetaInt(CurrentWorldKey);
        }

        /// <summary>Closes the save database; InitClient opens it again.</summary>
        public void Release()
        {
            if (m_Connection == null)
            {
                return;
            }
            m_Connection.Dispose();
            m_Connection = null;
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>
        /// Appends the events to the current world's journal and saves the state of the world's aggregates with
        /// them, in one transaction; then empties the list.
        /// </summary>
        public void Save(List<IEvent> events)
        {
            var repository = App.Make<IRepository>() as Repository;
            Write(events, repository?.Snapshot());
            events.Clear();
        }

        /// <summary>Keeps the current world among the lives that can be taken up again later.</summary>
        public void SaveWorldForRestore()
        {
            Execute(null, "INSERT OR REPLACE INTO Worlds (WorldID, SavedTime) VALUES ($world, $time)",
                ("$world", CurrentWorldID), ("$time", DateTime.Now.ToString("O", CultureInfo.InvariantCulture)));
        }

        /// <summary>Starts a new, empty world and makes it the current one.</summary>
        internal void CreateWorld()
        {
            int worldID = ReadMetaInt(LastWorldKey) + 1;
            using (var transaction = m_Connection.BeginTransaction())
            {
                WriteMeta(transaction, LastWorldKey, worldID);
                WriteMeta(transaction, CurrentWorldKey, worldID);
                transaction.Commit();
            }
            CurrentWorldID = worldID;
        }

        /// <summary>The saved states of the current world by key: the type name and the JSON of each.</summary>
        internal Dictionary<string, KeyValuePair<string, string>> ReadStates()
        {
            var states = new Dictionary<string, KeyValuePair<string, string>>();
            using (var command = Command(null, "SELECT Key, Type, Data FROM States WHERE WorldID = $world", ("$world", CurrentWorldID)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    states[reader.GetString(0)] = new KeyValuePair<string, string>(reader.GetString(1), reader.GetString(2));
                }
            }
            return states;
        }

        /// <summary>Appends the events and replaces the current world's states by these, in one transaction.</summary>
        internal void Write(IEnumerable<IEvent> events, Dictionary<string, KeyValuePair<string, string>> states)
        {
            if (CurrentWorldID == 0)
            {
                return;
            }
            using (var transaction = m_Connection.BeginTransaction())
            {
                if (events != null)
                {
                    foreach (var ev in events)
                    {
                        Execute(transaction, "INSERT INTO Events (WorldID, AggregateID, Type, Data) VALUES ($world, $aggregate, $type, $data)",
                            ("$world", CurrentWorldID), ("$aggregate", ev.AggregateID), ("$type", TypeName(ev.GetType())),
                            ("$data", JsonConvert.SerializeObject(ev)));
                    }
                }
                if (states != null)
                {
                    Execute(transaction, "DELETE FROM States WHERE WorldID = $world", ("$world", CurrentWorldID));
                    foreach (var state in states)
                    {
                        Execute(transaction, "INSERT INTO States (WorldID, Key, Type, Data) VALUES ($world, $key, $type, $data)",
                            ("$world", CurrentWorldID), ("$key", state.Key), ("$type", state.Value.Key), ("$data", state.Value.Value));
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>The name a type is saved under, read back by Type.GetType.</summary>
        internal static string TypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        private int ReadMetaInt(string key)
        {
            using (var command = Command(null, "SELECT Value FROM Meta WHERE Key = $key", ("$key", key)))
            {
                var value = command.ExecuteScalar() as string;
                return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
            }
        }

        private void WriteMeta(SqliteTransaction transaction, string key, int value)
        {
            Execute(transaction, "INSERT OR REPLACE INTO Meta (Key, Value) VALUES ($key, $value)",
                ("$key", key), ("$value", value.ToString(CultureInfo.InvariantCulture)));
        }

        private void Execute(SqliteTransaction transaction, string sql, params (string name, object value)[] parameters)
        {
            using (var command = Command(transaction, sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        private SqliteCommand Command(SqliteTransaction transaction, string sql, params (string name, object value)[] parameters)
        {
            var command = m_Connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
            {
                command.Parameters.AddWithValue(name, value);
            }
            return command;
        }
    }
}
