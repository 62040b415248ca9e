// Stand-in for Cysharp.Threading.Tasks.UniTaskCompletionSource: a UniTask completed by hand; awaiting code resumes at once when it is set.
using System;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        readonly UniTaskPromise promise = new UniTaskPromise();

        public UniTask Task => new UniTask(promise);

        public bool TrySetResult() => promise.TrySetResult();

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => promise.TrySetCanceled(cancellationToken);

        public bool TrySetException(Exception exception) => promise.TrySetException(exception);
    }
}
