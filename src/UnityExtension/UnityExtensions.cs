using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UnityExtension
{
    /// <summary>
    /// Unity扩展
    /// Extension methods on engine and system types: components, children, cancellation sources.
    /// </summary>
    public static class UnityExtensions
    {
        /// <summary>The value held within min and max.</summary>
        public static int Clamp(this int value, int min, int max)
        {
            return Mathf.Clamp(value, min, max);
        }

        /// <summary>The T on the GameObject, added first when it has none.</summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }

        /// <summary>Destroys the T on the GameObject, when it has one.</summary>
        public static void RemoveComponent<T>(this GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component != null)
            {
                Object.Destroy(component);
            }
        }

        /// <summary>The direct children, first to last, taken when called (changes afterwards don't show).</summary>
        public static List<Transform> GetChildren(this Transform parent)
        {
            var children = new List<Transform>(parent.childCount);
            for (int i = 0; i < parent.childCount; i++)
            {
                children.Add(parent.GetChild(i));
            }
            return children;
        }

        /// <summary>Activates or deactivates every direct child.</summary>
        public static void ActiveChilds(this Transform parent, bool active)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                parent.GetChild(i).gameObject.SetActive(active);
            }
        }

        /// <summary>Cancels the source unless it is null or cancelled already.</summary>
        public static void SafeCancel(this CancellationTokenSource source)
        {
            if (source != null && !source.IsCancellationRequested)
            {
                source.Cancel();
            }
        }

        /// <summary>True while the source exists and has not been cancelled: the work it guards is still running.</summary>
        public static bool CheckRuning(this CancellationTokenSource source)
        {
            return source != null && !source.IsCancellationRequested;
        }
    }
}
