using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数据库集合
    /// The game's data tables and named assets. A table is read once from Data/{table's type name}.json and
    /// kept; an asset is loaded by its name.
    /// </summary>
    public static partial class DatabaseSet
    {
        private static readonly Dictionary<Type, object> s_Databases = new Dictionary<Type, object>();

        /// <summary>The table of type T, read from Data/{T's name}.json on first use.</summary>
        public static T GetDatabase<T>() where T : class
        {
            if (!s_Databases.TryGetValue(typeof(T), out var database))
            {
                var path = Path.Combine(AppContext.BaseDirectory, "Data", typeof(T).Name + ".json");
                database = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                s_Databases[typeof(T)] = database;
            }
            return (T)database;
        }

        /// <summary>The asset (prefab, atlas, material, texture) of this name.</summary>
        public static T GetAsset<T>(string name) where T : UnityEngine.Object
        {
            return Resources.Load<T>(name);
        }
    }
}
