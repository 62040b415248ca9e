// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncTriggerExtensions: gets (adding when missing) the async trigger components of an object.
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    public static class AsyncTriggerExtensions
    {
        public static AsyncDestroyTrigger GetAsyncDestroyTrigger(this GameObject gameObject) => GetOrAdd<AsyncDestroyTrigger>(gameObject);

        public static AsyncBeginDragTrigger GetAsyncBeginDragTrigger(this Component component) => GetOrAdd<AsyncBeginDragTrigger>(component.gameObject);

        public static AsyncDragTrigger GetAsyncDragTrigger(this Component component) => GetOrAdd<AsyncDragTrigger>(component.gameObject);

        public static AsyncEndDragTrigger GetAsyncEndDragTrigger(this Component component) => GetOrAdd<AsyncEndDragTrigger>(component.gameObject);

        public static AsyncPointerDownTrigger GetAsyncPointerDownTrigger(this Component component) => GetOrAdd<AsyncPointerDownTrigger>(component.gameObject);

        public static AsyncPointerUpTrigger GetAsyncPointerUpTrigger(this Component component) => GetOrAdd<AsyncPointerUpTrigger>(component.gameObject);

        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var found = gameObject.GetComponent<T>();
            return found != null ? found : gameObject.AddComponent<T>();
        }
    }
}
