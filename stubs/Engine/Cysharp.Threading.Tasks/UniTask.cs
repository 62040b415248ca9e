// Stand-in for Cysharp.Threading.Tasks.UniTask: an awaitable with no result whose continuations run on the player loop's one thread.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    [StructLayout(LayoutKind.Auto)]
    public readonly partial struct UniTask
    {
        // null means completed successfully.
        readonly UniTaskPromise promise;

        internal UniTask(UniTaskPromise promise)
        {
            this.promise = promise;
        }

        public UniTaskStatus Status => promise == null ? UniTaskStatus.Succeeded : promise.Status;

        public Awaiter GetAwaiter() => new Awaiter(this);

        /// <summary>Completes with true when the task was canceled instead of throwing OperationCanceledException.</summary>
        public UniTask<bool> SuppressCancellationThrow()
        {
            var status = Status;
            if (status == UniTaskStatus.Succeeded) return new UniTask<bool>(false);
            if (status == UniTaskStatus.Canceled) return new UniTask<bool>(true);
            var source = promise;
            var result = new UniTaskPromise<bool>();
            source.OnCompleted(() =>
            {
                if (source.Status == UniTaskStatus.Canceled)
                {
                    result.TrySetResult(true);
                    return;
                }
                try
                {
                    source.ThrowIfNotSucceeded();
                }
                catch (Exception e)
                {
                    result.TrySetException(e);
                    return;
                }
                result.TrySetResult(false);
            });
            return new UniTask<bool>(result);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask task;

            public Awaiter(in UniTask task)
            {
                this.task = task;
            }

            public bool IsCompleted => task.Status != UniTaskStatus.Pending;

            public void GetResult()
            {
                task.promise?.ThrowIfNotSucceeded();
            }

            public void OnCompleted(Action continuation)
            {
                if (task.promise == null) continuation();
                else task.promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
