// Stand-in for Cysharp.Threading.Tasks.UniTask (threading part): everything stays on the player loop's one thread, so "thread pool" work runs inline.
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            try
            {
                action();
            }
            catch (Exception e)
            {
                return FromException(e);
            }
            return CompletedTask;
        }

        public static UniTask RunOnThreadPool(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            try
            {
                return action();
            }
            catch (Exception e)
            {
                return FromException(e);
            }
        }

        public static UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled<T>(cancellationToken);
            try
            {
                return FromResult(func());
            }
            catch (Exception e)
            {
                return FromException<T>(e);
            }
        }

        public static UniTask<T> RunOnThreadPool<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled<T>(cancellationToken);
            try
            {
                return func();
            }
            catch (Exception e)
            {
                return FromException<T>(e);
            }
        }
    }
}
