// Stand-in for Cysharp.Threading.Tasks.UniTask (factory part): tasks that are already completed or canceled.
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static readonly UniTask CompletedTask = new UniTask();

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);

        public static UniTask FromCanceled(CancellationToken cancellationToken = default)
        {
            var p = new UniTaskPromise();
            p.TrySetCanceled(cancellationToken);
            return new UniTask(p);
        }

        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default)
        {
            var p = new UniTaskPromise<T>();
            p.TrySetCanceled(cancellationToken);
            return new UniTask<T>(p);
        }
    }
}
