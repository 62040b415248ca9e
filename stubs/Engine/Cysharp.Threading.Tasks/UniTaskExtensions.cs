// Stand-in for Cysharp.Threading.Tasks.UniTaskExtensions: Forget.
using System;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        /// <summary>Lets the task run on; its exception is logged when it fails (cancellation is dropped).</summary>
        public static void Forget(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            UniTask.OnDone(awaiter, () =>
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (Exception e)
                {
                    UniTaskScheduler.PublishUnobservedTaskException(e);
                }
            });
        }

        public static void Forget<T>(this UniTask<T> task)
        {
            task.AsUniTask().Forget();
        }
    }
}
