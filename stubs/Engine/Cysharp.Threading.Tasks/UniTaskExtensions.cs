// Stand-in for Cysharp.Threading.Tasks.UniTaskExtensions: Forget, and System.Threading.Tasks.Task as a UniTask.
using System;
using System.Threading.Tasks;
using UnityEngine;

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

        // A Task may finish on another thread; its end is picked up by a frame action so the continuation runs on the loop.
        public static UniTask AsUniTask(this Task task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            var promise = new UniTaskPromise();
            WhenTaskDone(task, () => promise.TrySetResult(), promise);
            return new UniTask(promise);
        }

        public static UniTask<T> AsUniTask<T>(this Task<T> task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            var promise = new UniTaskPromise<T>();
            WhenTaskDone(task, () => promise.TrySetResult(task.Result), promise);
            return new UniTask<T>(promise);
        }

        static void WhenTaskDone(Task task, Action setResult, UniTaskPromise promise)
        {
            bool Check()
            {
                if (!task.IsCompleted) return false;
                if (task.IsCanceled) promise.TrySetCanceled();
                else if (task.IsFaulted) promise.TrySetException(task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception);
                else setResult();
                return true;
            }
            if (!Check()) EngineLoop.Schedule(Check);
        }
    }
}
