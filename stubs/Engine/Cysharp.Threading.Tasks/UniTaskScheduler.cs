// Stand-in for Cysharp.Threading.Tasks.UniTaskScheduler: where exceptions of forgotten tasks go (the event, else Debug.LogException).
using System;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskScheduler
    {
        public static event Action<Exception> UnobservedTaskException;

        internal static void PublishUnobservedTaskException(Exception exception)
        {
            if (exception == null) return;
            // Cancellation of a forgotten task is normal, not an error.
            if (exception is OperationCanceledException) return;
            var handler = UnobservedTaskException;
            if (handler != null) handler(exception);
            else Debug.LogException(exception);
        }
    }
}
