// Stand-in for UnityEngine.ScriptableObject: a data object; CreateInstance sends it Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("ScriptableObject.CreateInstance: " + type + " is not a concrete ScriptableObject type");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SceneRuntime.Send(so, SceneRuntime.FindMessage(type, "Awake", typeof(ScriptableObject)));
            SceneRuntime.Send(so, SceneRuntime.FindMessage(type, "OnEnable", typeof(ScriptableObject)));
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
