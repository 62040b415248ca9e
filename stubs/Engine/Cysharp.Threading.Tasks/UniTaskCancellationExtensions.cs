// Stand-in for Cysharp.Threading.Tasks.UniTaskCancellationExtensions: a CancellationToken canceled when a GameObject is destroyed.
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour)
            => OnDestroyOf(monoBehaviour == null ? null : monoBehaviour.gameObject);

        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject)
            => OnDestroyOf(gameObject);

        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
            => OnDestroyOf(component == null ? null : component.gameObject);

        // An object that is already destroyed gives a token that is already canceled.
        static CancellationToken OnDestroyOf(GameObject gameObject)
            => gameObject == null ? new CancellationToken(true) : gameObject.GetAsyncDestroyTrigger().CancellationToken;
    }
}
