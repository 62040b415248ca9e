// Stand-in for Cysharp.Threading.Tasks.UniTask (delay part): waits that end as frames of virtual game time pass in EngineLoop.Step.
using System;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public readonly partial struct UniTask
    {
        // Float game time loses a little on each frame step; a wait ends within this margin of its target.
        const float TimeEpsilon = 0.0005f;

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime,
                delayTiming, cancellationToken, cancelImmediately);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime,
                delayTiming, cancellationToken, cancelImmediately);
        }

        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayTimeSpan < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(delayTimeSpan), "Delay does not allow minus delayTimeSpan. delayTimeSpan:" + delayTimeSpan);
            float seconds = (float)delayTimeSpan.TotalSeconds;
            bool scaled = delayType == DelayType.DeltaTime;
            float start = scaled ? Time.time : Time.unscaledTime;
            return Poll(() => (scaled ? Time.time : Time.unscaledTime) - start >= seconds - TimeEpsilon, cancellationToken, cancelImmediately);
        }

        /// <summary>Completes after the given number of frames (EngineLoop steps) have started.</summary>
        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayFrameCount < 0)
                throw new ArgumentOutOfRangeException(nameof(delayFrameCount), "Delay does not allow minus delayFrameCount. delayFrameCount:" + delayFrameCount);
            int target = EngineLoop.FrameCount + delayFrameCount;
            return Poll(() => EngineLoop.FrameCount >= target, cancellationToken, cancelImmediately);
        }

        /// <summary>Completes in the next pass of the frame's scheduled work (later in this frame when called from Update).</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            return Poll(() => true, cancellationToken, cancelImmediately);
        }

        public static UniTask Yield(CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            return Poll(() => true, cancellationToken, cancelImmediately);
        }

        /// <summary>Completes at the end of this frame's work (the next scheduled pass).</summary>
        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default)
        {
            return Poll(() => true, cancellationToken, false);
        }

        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default)
        {
            return Poll(() => true, cancellationToken, false);
        }

        // The heart of every frame wait: a frame action (EngineLoop.Schedule, so the player sees it as pending) that
        // ends the task when isDone says so. A canceled token ends it with OperationCanceledException at the next
        // frame pass, or at once with cancelImmediately; an exception from isDone faults it.
        internal static UniTask Poll(Func<bool> isDone, CancellationToken cancellationToken, bool cancelImmediately)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            var promise = new UniTaskPromise();
            CancellationTokenRegistration registration = default;
            if (cancelImmediately && cancellationToken.CanBeCanceled)
                registration = cancellationToken.Register(() => promise.TrySetCanceled(cancellationToken));
            EngineLoop.Schedule(() =>
            {
                if (promise.IsCompleted) return true;
                if (cancellationToken.IsCancellationRequested)
                {
                    registration.Dispose();
                    promise.TrySetCanceled(cancellationToken);
                    return true;
                }
                bool done;
                try
                {
                    done = isDone();
                }
                catch (Exception e)
                {
                    registration.Dispose();
                    promise.TrySetException(e);
                    return true;
                }
                if (done)
                {
                    registration.Dispose();
                    promise.TrySetResult();
                }
                return done;
            });
            return new UniTask(promise);
        }
    }
}
