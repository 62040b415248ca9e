// Stand-in engine internal: the shared state behind a UniTask<T>, with its result.
using System;

namespace Cysharp.Threading.Tasks
{
    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        T result;

        public bool TrySetResult(T value)
        {
            if (IsCompleted) return false;
            result = value;
            return TryComplete(UniTaskStatus.Succeeded, null);
        }

        public T GetResult()
        {
            ThrowIfNotSucceeded();
            return result;
        }
    }
}
