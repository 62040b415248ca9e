// Stand-in engine internal: the shared state behind Addressables' AsyncOperationHandle values (loads complete at once).
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOperationState
    {
        public readonly object Result;
        public readonly AsyncOperationStatus Status;
        public readonly Exception Exception;
        public readonly string DebugName;
        public bool Valid = true;

        public AsyncOperationState(object result, string debugName, Exception exception = null)
        {
            Result = result;
            DebugName = debugName;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        }
    }
}
