using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CatLib;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Game.LifeFacial;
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
            Execute(null, "CREATE TABLE IF NOT EXISTS WorldInfos (WorldID INTEGER PRIMARY KEY, Info TEXT NOT NULL)");
            Execute(null, "CREATE TABLE IF NOT EXISTS Records (Key TEXT PRIMARY KEY, Value TEXT NOT NULL)");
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
            RecordCurrentWorld();
        }

        /// <summary>
        /// The lives kept for restore (SaveWorldForRestore) by world ID, each as it was at its last save: the self
        /// player's name, age, place, job and looks.
        /// </summary>
        public Dictionary<int, WorldInfo> RecordWorlds
        {
            get
            {
                var worlds = new Dictionary<int, WorldInfo>();
                using (var command = Command(null, "SELECT w.WorldID, i.Info FROM Worlds w JOIN WorldInfos i ON i.WorldID = w.WorldID"))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var info = JsonConvert.DeserializeObject<WorldInfo>(reader.GetString(1));
                        info.WorldID = reader.GetInt32(0);
                        worlds[info.WorldID] = info;
                    }
                }
                return worlds;
            }
        }

        /// <summary>Records the self player of the current world as the time machine shows the life (nothing without one).</summary>
        public void RecordCurrentWorld()
        {
            var player = LifePlayer.SelfPlayer;
            if (CurrentWorldID == 0 || player == null)
            {
                return;
            }
            var info = new WorldInfo
            {
                WorldID = CurrentWorldID,
                Name = player.FullName,
                Age = player.Age.Value,
                PlayerInfo = new PlayerInfo
                {
                    CurrentPlace = player.CurrentArea,
                    Job = player.GetJobInfo(),
                    Avatar = player.Avatar.Clone(),
                    Cloth = player.CurrentCloth.Clone(),
                },
            };
            Execute(null, "INSERT OR REPLACE INTO WorldInfos (WorldID, Info) VALUES ($world, $info)",
                ("$world", CurrentWorldID), ("$info", JsonConvert.SerializeObject(info)));
        }

        /// <summary>Makes the saved world the current one; the repository reads its state on its next Load.</summary>
        public void LoadAnotherWorld(int worldID)
        {
            using (var transaction = m_Connection.BeginTransaction())
            {
                WriteMeta(transaction, CurrentWorldKey, worldID);
                transaction.Commit();
            }
            CurrentWorldID = worldID;
        }

        /// <summary>Deletes the saved world: its place among the saved lives, its record, its state and its events.</summary>
        public void DeleteWorld(int worldID)
        {
            using (var transaction = m_Connection.BeginTransaction())
            {
                foreach (var table in new[] { "Worlds", "WorldInfos", "States", "Events" })
                {
                    Execute(transaction, "DELETE FROM " + table + " WHERE WorldID = $world", ("$world", worldID));
                }
                transaction.Commit();
            }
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

        /// <summary>The value kept for the whole save (all its worlds) under the key; null for none.</summary>
        public string ReadRecord(string key)
        {
            using (var command = Command(null, "SELECT Value FROM Records WHERE Key = $key", ("$key", key)))
            {
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>Keeps the value for the whole save under the key, in place of the one kept before.</summary>
        public void WriteRecord(string key, string value)
        {
            Execute(null, "INSERT OR REPLACE INTO Records (Key, Value) VALUES ($key, $value)", ("$key", key), ("$value", value));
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

        /// <summary>
        /// 世界信息
        /// A saved life as the time machine lists it: its world, the self player's name and age, and more of them.
        /// </summary>
        public class WorldInfo
        {
            public int WorldID;

            public string Name;

            public int Age;

            public PlayerInfo PlayerInfo;
        }

        /// <summary>
        /// 玩家信息
        /// The self player of a saved life: where they live, their job (null for none), their looks and clothes.
        /// </summary>
        public class PlayerInfo
        {
            public AreaData CurrentPlace;

            public string Job;

            public LifeAvatar Avatar;

            public LifePlayer.ClothData Cloth;
        }
    }
}
