// Stand-in for Unity's UnitySynchronizationContext: posted continuations run on the player loop, and their exceptions are logged, not fatal.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace HotFixPlayer
{
    internal sealed class PlayerSynchronizationContext : SynchronizationContext
    {
        public static readonly PlayerSynchronizationContext Instance = new PlayerSynchronizationContext();

        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly object gate = new object();
        Thread mainThread;
        bool drainScheduled;

        PlayerSynchronizationContext()
        {
            // Each frame drains what other threads posted; posts from the main thread also schedule a frame action, so the loop sees them as pending.
            EngineLoop.AddBehaviourPhase(Drain);
        }

        /// <summary>What was queued for an earlier game is dropped.</summary>
        public void Reset()
        {
            lock (gate)
            {
                queue.Clear();
                drainScheduled = false;
            }
        }

        /// <summary>The calling thread runs the player loop from now on.</summary>
        public void Attach()
        {
            lock (gate)
                mainThread = Thread.CurrentThread;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            bool schedule;
            lock (gate)
            {
                queue.Enqueue((d, state));
                schedule = Thread.CurrentThread == mainThread && !drainScheduled;
                if (schedule)
                    drainScheduled = true;
            }
            if (schedule)
            {
                EngineLoop.Schedule(() =>
                {
                    Drain();
                    return true;
                });
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == mainThread)
            {
                Run(d, state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        void Drain()
        {
            while (true)
            {
                (SendOrPostCallback callback, object state) item;
                lock (gate)
                {
                    drainScheduled = false;
                    if (queue.Count == 0)
                        return;
                    item = queue.Dequeue();
                }
                Run(item.callback, item.state);
            }
        }

        static void Run(SendOrPostCallback d, object state)
        {
            var previous = Current;
            SetSynchronizationContext(Instance);
            try
            {
                d(state);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
