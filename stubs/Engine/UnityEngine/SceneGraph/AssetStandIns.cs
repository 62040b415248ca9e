// Stand-in engine internal: the assets that Resources and Addressables load by key — placeholder prefabs and empty named objects, one per key and type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class AssetStandIns
    {
        static readonly Dictionary<(Type, string), object> s_Cache = new Dictionary<(Type, string), object>();

        /// <summary>
        /// A GameObject (or Object) key gives a placeholder prefab named after the key's file name; a component type gives
        /// that component of the prefab; other types give an empty object made by its parameterless constructor, named after the key.
        /// </summary>
        internal static object Load(Type type, string key)
        {
            key ??= "";
            if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Cached(typeof(GameObject), key, () => GameObject.CreatePlaceholderAsset(ShortName(key)));
                if (type == null || type == typeof(Object) || type == typeof(GameObject))
                    return prefab;
                return prefab.GetComponent(type);
            }
            return Cached(type, key, () => Create(type, key));
        }

        static object Cached(Type type, string key, Func<object> make)
        {
            if (s_Cache.TryGetValue((type, key), out var o) && !(o is Object uo && uo.m_Destroyed))
                return o;
            o = make();
            s_Cache[(type, key)] = o;
            return o;
        }

        static object Create(Type type, string key)
        {
            object o = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                o = type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            else if (type.IsValueType)
                o = Activator.CreateInstance(type);
            else if (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
                     && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                o = Activator.CreateInstance(type, true);
            if (o is Object uo)
                uo.name = key;
            return o;
        }

        // "Assets/Prefabs/UI/Panel.prefab" -> "Panel".
        internal static string ShortName(string key)
        {
            int slash = key.LastIndexOf('/');
            string n = slash >= 0 ? key.Substring(slash + 1) : key;
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        internal static void Clear() => s_Cache.Clear();
    }
}
