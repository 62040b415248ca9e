// Stand-in for Cysharp.Threading.Tasks.Triggers.AsyncTriggerBase<T>: a component that completes the waits for its next event.
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    public abstract class AsyncTriggerBase<T> : MonoBehaviour
    {
        // The waits for the next event; Instantiate gives a copy an empty list of its own.
        sealed class Waiters : ICloneOnInstantiate
        {
            public readonly List<UniTaskCompletionSource<T>> Pending = new List<UniTaskCompletionSource<T>>();
            public bool Destroyed;

            public object CloneForInstantiate() => new Waiters();
        }

        Waiters waiters = new Waiters();

        protected void RaiseEvent(T value)
        {
            if (waiters.Pending.Count == 0) return;
            var now = waiters.Pending.ToArray();
            waiters.Pending.Clear();
            foreach (var w in now) w.TrySetResult(value);
        }

        /// <summary>Completes at the next event; a canceled token (or the trigger's destruction) cancels it.</summary>
        protected UniTask<T> NextEventAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested || waiters.Destroyed) return UniTask.FromCanceled<T>(cancellationToken);
            var source = new UniTaskCompletionSource<T>();
            var list = waiters.Pending;
            list.Add(source);
            if (cancellationToken.CanBeCanceled)
            {
                var registration = cancellationToken.Register(() =>
                {
                    list.Remove(source);
                    source.TrySetCanceled(cancellationToken);
                });
                var awaiter = source.Task.GetAwaiter();
                UniTask.OnDone(awaiter, () => registration.Dispose());
            }
            return source.Task;
        }

        protected void OnDestroy()
        {
            waiters.Destroyed = true;
            var now = waiters.Pending.ToArray();
            waiters.Pending.Clear();
            foreach (var w in now) w.TrySetCanceled();
        }
    }
}
