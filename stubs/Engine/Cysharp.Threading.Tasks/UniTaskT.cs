// Stand-in for Cysharp.Threading.Tasks.UniTask<T>: an awaitable with a result whose continuations run on the player loop's one thread.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    [StructLayout(LayoutKind.Auto)]
    public readonly struct UniTask<T>
    {
        // null means completed successfully with result.
        readonly UniTaskPromise<T> promise;
        readonly T result;

        public UniTask(T result)
        {
            this.result = result;
            promise = null;
        }

        internal UniTask(UniTaskPromise<T> promise)
        {
            this.promise = promise;
            result = default;
        }

        public UniTaskStatus Status => promise == null ? UniTaskStatus.Succeeded : promise.Status;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public UniTask AsUniTask() => promise == null ? UniTask.CompletedTask : new UniTask(promise);

        public static implicit operator UniTask(UniTask<T> self) => self.AsUniTask();

        /// <summary>Completes with IsCanceled = true when the task was canceled instead of throwing OperationCanceledException.</summary>
        public UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow()
        {
            if (promise == null) return new UniTask<(bool, T)>((false, result));
            var source = promise;
            var mapped = new UniTaskPromise<(bool, T)>();
            source.OnCompleted(() =>
            {
                if (source.Status == UniTaskStatus.Canceled)
                {
                    mapped.TrySetResult((true, default));
                    return;
                }
                T value;
                try
                {
                    value = source.GetResult();
                }
                catch (Exception e)
                {
                    mapped.TrySetException(e);
                    return;
                }
                mapped.TrySetResult((false, value));
            });
            return new UniTask<(bool IsCanceled, T Result)>(mapped);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;

            public Awaiter(in UniTask<T> task)
            {
                this.task = task;
            }

            public bool IsCompleted => task.Status != UniTaskStatus.Pending;

            public T GetResult() => task.promise == null ? task.result : task.promise.GetResult();

            public void OnCompleted(Action continuation)
            {
                if (task.promise == null) continuation();
                else task.promise.OnCompleted(continuation);
            }

            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
