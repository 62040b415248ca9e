// Stand-in for UnityEngine.Object: the base of engine objects, with names, Instantiate/Destroy and Unity's "fake null".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        internal string m_Name = "";
        internal int m_InstanceID;
        // Set when the object is really destroyed (end of frame after Destroy, or DestroyImmediate).
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => m_Name;

        internal virtual void SetName(string value) => m_Name = value ?? "";

        // A shallow copy with a fresh identity, for Instantiate.
        internal Object CloneShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextInstanceID;
            copy.m_Destroyed = false;
            return copy;
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
            => (T)ObjectCloner.Clone(original, null, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)ObjectCloner.Clone(original, parent, false, false, default, default);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)ObjectCloner.Clone(original, parent, worldPositionStays, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)ObjectCloner.Clone(original, null, false, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)ObjectCloner.Clone(original, parent, false, true, position, rotation);

        // ---- Destroy ----

        /// <summary>Destroys obj at the end of the current frame (OnDisable, OnDestroy and detaching happen then).</summary>
        public static void Destroy(Object obj) => SceneRuntime.QueueDestroy(obj);

        public static void DestroyImmediate(Object obj) => SceneRuntime.DestroyNow(obj);

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, so this overload does the same as the
        /// one-argument DestroyImmediate; Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => SceneRuntime.DestroyNow(obj);

        // There is one scene and no scene load here, so nothing has to be kept through one.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in SceneRuntime.FindObjects(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in SceneRuntime.FindObjects(typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }

        // ---- fake null ----

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other is Object o)
                return this == o;
            return other == null && m_Destroyed;
        }

        public override int GetHashCode() => m_InstanceID;

        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
    }
}
