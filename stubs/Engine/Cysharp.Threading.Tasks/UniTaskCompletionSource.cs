// Stand-in for Cysharp.Threading.Tasks.UniTaskCompletionSource: a UniTask completed by hand; awaiting code resumes at once when it is set.
namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        readonly UniTaskPromise promise = new UniTaskPromise();

        public UniTask Task => new UniTask(promise);

        public bool TrySetResult() => promise.TrySetResult();
    }
}
