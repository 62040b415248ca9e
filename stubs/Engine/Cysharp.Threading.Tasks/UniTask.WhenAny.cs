// Stand-in for Cysharp.Threading.Tasks.UniTask (WhenAny part): completes with the index of the first task to complete.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            if (tasks.Length == 0) throw new ArgumentException("The tasks argument contains no tasks.", nameof(tasks));
            var promise = new UniTaskPromise<int>();
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                var awaiter = tasks[i].GetAwaiter();
                OnDone(awaiter, () =>
                {
                    if (promise.IsCompleted) return;
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        promise.TrySetException(e);
                        return;
                    }
                    promise.TrySetResult(index);
                });
                // Once a task is found already complete, the rest are not awaited here, unlike
                // UniTask, which attaches to every task.
                if (promise.IsCompleted) break;
            }
            return new UniTask<int>(promise);
        }

        public static UniTask<int> WhenAny(IEnumerable<UniTask> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            return WhenAny(tasks.ToArray());
        }
    }
}
