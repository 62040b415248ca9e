// Stand-in for UnityEngine.AddressableAssets.Addressables: loads and instantiates by key at once — prefabs are placeholder hierarchies, other assets empty named objects.
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Instances made by InstantiateAsync, which ReleaseInstance knows.
        static readonly HashSet<GameObject> s_Instances = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        static string KeyOf(object key) => key is AssetReference reference ? reference.RuntimeKey?.ToString() : key?.ToString();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string k = KeyOf(key);
            var asset = AssetStandIns.Load(typeof(TObject), k);
            return new AsyncOperationHandle<TObject>(new AsyncOperationState(asset is TObject ? asset : null));
        }

        /// <summary>Instantiates the placeholder prefab of key under parent (local values kept unless instantiateInWorldSpace).</summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            string k = KeyOf(key);
            var prefab = (GameObject)AssetStandIns.Load(typeof(GameObject), k);
            var instance = Object.Instantiate(prefab, parent, instantiateInWorldSpace);
            s_Instances.Add(instance);
            return new AsyncOperationHandle<GameObject>(new AsyncOperationState(instance));
        }

        public static void Release<TObject>(TObject obj)
        {
            // Releasing an instance's result releases the instance; loaded assets stay (they are cached stand-ins).
            if (obj is GameObject go && s_Instances.Contains(go))
                ReleaseInstance(go);
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release((AsyncOperationHandle)handle);

        public static void Release(AsyncOperationHandle handle)
        {
            if (handle.m_State != null)
                handle.m_State.Valid = false;
        }

        /// <summary>Destroys the instance (at the end of the frame); true when it was made by InstantiateAsync.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (ReferenceEquals(instance, null))
                return false;
            bool tracked = s_Instances.Remove(instance);
            Object.Destroy(instance);
            return tracked;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            Release(handle);
            return ReleaseInstance(handle.Result as GameObject);
        }

        public static bool ReleaseInstance(AsyncOperationHandle<GameObject> handle) => ReleaseInstance((AsyncOperationHandle)handle);

        internal static void Reset() => s_Instances.Clear();
    }
}
