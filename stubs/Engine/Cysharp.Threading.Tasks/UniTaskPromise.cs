// Stand-in engine internal: the shared state behind a UniTask (status, error, waiting continuations), completed on the player loop's thread.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    internal class UniTaskPromise
    {
        UniTaskStatus status;
        ExceptionDispatchInfo error;
        Action continuation;
        List<Action> moreContinuations;

        public UniTaskStatus Status => status;
        public bool IsCompleted => status != UniTaskStatus.Pending;

        public bool TrySetResult() => TryComplete(UniTaskStatus.Succeeded, null);

        // An OperationCanceledException cancels rather than faults, as the real library does.
        public bool TrySetException(Exception exception)
        {
            if (exception is OperationCanceledException)
                return TryComplete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(exception));
            return TryComplete(UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(exception));
        }

        public bool TrySetCanceled(CancellationToken cancellationToken = default)
        {
            return TryComplete(UniTaskStatus.Canceled, ExceptionDispatchInfo.Capture(new OperationCanceledException(cancellationToken)));
        }

        protected bool TryComplete(UniTaskStatus newStatus, ExceptionDispatchInfo newError)
        {
            if (status != UniTaskStatus.Pending) return false;
            error = newError;
            status = newStatus;
            // Continuations run at once, on this thread; a continuation registered while these run waits for nothing.
            var first = continuation;
            var more = moreContinuations;
            continuation = null;
            moreContinuations = null;
            if (first != null) Invoke(first);
            if (more != null)
            {
                foreach (var c in more) Invoke(c);
            }
            return true;
        }

        static void Invoke(Action c)
        {
            try
            {
                c();
            }
            catch (Exception e)
            {
                UniTaskScheduler.PublishUnobservedTaskException(e);
            }
        }

        public void OnCompleted(Action c)
        {
            if (status != UniTaskStatus.Pending)
            {
                c();
                return;
            }
            // Any number of continuations may wait here, unlike UniTask's completion source core,
            // which keeps one and throws on a second.
            if (continuation == null)
            {
                continuation = c;
            }
            else
            {
                if (moreContinuations == null) moreContinuations = new List<Action>();
                moreContinuations.Add(c);
            }
        }

        public void ThrowIfNotSucceeded()
        {
            switch (status)
            {
                case UniTaskStatus.Succeeded:
                    return;
                case UniTaskStatus.Pending:
                    throw new InvalidOperationException("The UniTask is not completed yet; await it instead of reading its result.");
                default:
                    error.Throw();
                    return;
            }
        }
    }
}
