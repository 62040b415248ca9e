// Stand-in for Cysharp.Threading.Tasks.UniTaskCompletionSource<T>: a UniTask<T> completed by hand; awaiting code resumes at once when it is set.
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource<T>
    {
        readonly UniTaskPromise<T> promise = new UniTaskPromise<T>();

        public UniTask<T> Task => new UniTask<T>(promise);

        public bool TrySetResult(T result) => promise.TrySetResult(result);

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => promise.TrySetCanceled(cancellationToken);
    }
}
