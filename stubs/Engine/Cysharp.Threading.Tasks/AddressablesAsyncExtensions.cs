// Stand-in for Cysharp.Threading.Tasks.AddressablesAsyncExtensions: awaiting Addressables AsyncOperationHandle and AsyncOperationHandle<T>.
using System;
using System.Threading;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperationHandle handle) => handle.ToUniTask().GetAwaiter();

        public static UniTask<T>.Awaiter GetAwaiter<T>(this AsyncOperationHandle<T> handle) => handle.ToUniTask().GetAwaiter();

        // The handle is watched once a frame, so it counts as pending work until it is done.
        public static UniTask ToUniTask(this AsyncOperationHandle handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            // timing goes unused in this stub; UniTask checks the handle in that player-loop
            // phase.
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            var promise = new UniTaskPromise();
            WhenDone(() => handle.IsDone, () => progress?.Report(handle.PercentComplete), () => promise.TrySetResult(), promise, cancellationToken);
            return new UniTask(promise);
        }

        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle, IProgress<float> progress = null,
            PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled<T>(cancellationToken);
            var promise = new UniTaskPromise<T>();
            WhenDone(() => handle.IsDone, () => progress?.Report(handle.PercentComplete), () => promise.TrySetResult(handle.Result), promise, cancellationToken);
            return new UniTask<T>(promise);
        }

        static void WhenDone(Func<bool> isDone, Action report, Action finish, UniTaskPromise promise, CancellationToken cancellationToken)
        {
            // A done handle completes the task here whatever its status, unlike UniTask, which
            // ends the await with the handle's OperationException when it failed.
            if (isDone())
            {
                finish();
                return;
            }
            var watch = UniTask.Poll(() =>
            {
                report();
                return isDone();
            }, cancellationToken, false);
            var awaiter = watch.GetAwaiter();
            UniTask.OnDone(awaiter, () =>
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (Exception e)
                {
                    promise.TrySetException(e);
                    return;
                }
                finish();
            });
        }
    }
}
