// Stand-in for Cysharp.Threading.Tasks.UniTask (WhenAll part): completes when every task has; the first error or cancellation ends it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        public static UniTask WhenAll(params UniTask[] tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            if (tasks.Length == 0) return CompletedTask;
            var promise = new UniTaskPromise();
            int remaining = tasks.Length;
            foreach (var task in tasks)
            {
                var awaiter = task.GetAwaiter();
                OnDone(awaiter, () =>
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
                    if (--remaining == 0) promise.TrySetResult();
                });
            }
            return new UniTask(promise);
        }

        public static UniTask WhenAll(IEnumerable<UniTask> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            return WhenAll(tasks.ToArray());
        }

        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            var results = new T[tasks.Length];
            if (tasks.Length == 0) return new UniTask<T[]>(results);
            var promise = new UniTaskPromise<T[]>();
            int remaining = tasks.Length;
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                var awaiter = tasks[i].GetAwaiter();
                OnDone(awaiter, () =>
                {
                    try
                    {
                        results[index] = awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        promise.TrySetException(e);
                        return;
                    }
                    if (--remaining == 0) promise.TrySetResult(results);
                });
            }
            return new UniTask<T[]>(promise);
        }

        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));
            return WhenAll(tasks.ToArray());
        }

        public static UniTask<(T1, T2)> WhenAll<T1, T2>(UniTask<T1> task1, UniTask<T2> task2)
        {
            return WhenAllTuple(
                () => (task1.GetAwaiter().GetResult(), task2.GetAwaiter().GetResult()),
                task1.AsUniTask(), task2.AsUniTask());
        }

        public static UniTask<(T1, T2, T3)> WhenAll<T1, T2, T3>(UniTask<T1> task1, UniTask<T2> task2, UniTask<T3> task3)
        {
            return WhenAllTuple(
                () => (task1.GetAwaiter().GetResult(), task2.GetAwaiter().GetResult(), task3.GetAwaiter().GetResult()),
                task1.AsUniTask(), task2.AsUniTask(), task3.AsUniTask());
        }

        // Waits for the tasks as a group, then reads the typed results from the originals.
        static UniTask<TTuple> WhenAllTuple<TTuple>(Func<TTuple> readResults, params UniTask[] tasks)
        {
            var all = WhenAll(tasks);
            var promise = new UniTaskPromise<TTuple>();
            var awaiter = all.GetAwaiter();
            OnDone(awaiter, () =>
            {
                TTuple value;
                try
                {
                    awaiter.GetResult();
                    value = readResults();
                }
                catch (Exception e)
                {
                    promise.TrySetException(e);
                    return;
                }
                promise.TrySetResult(value);
            });
            return new UniTask<TTuple>(promise);
        }

        // Runs then now if the awaiter is done, else when it completes.
        internal static void OnDone(in Awaiter awaiter, Action then)
        {
            if (awaiter.IsCompleted) then();
            else awaiter.OnCompleted(then);
        }

        internal static void OnDone<T>(in UniTask<T>.Awaiter awaiter, Action then)
        {
            if (awaiter.IsCompleted) then();
            else awaiter.OnCompleted(then);
        }
    }
}
