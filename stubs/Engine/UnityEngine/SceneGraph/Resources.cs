// Stand-in for UnityEngine.Resources: loading by path gives a placeholder prefab or an empty named asset (art is not here).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance) => AssetStandIns.Load(systemTypeInstance, path) as Object;
    }
}
