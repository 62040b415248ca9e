// Stand-in for DG.Tweening.Tween: the timeline of a tween or sequence, advanced by game time on the engine loop.
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        const float Epsilon = 0.0001f;

        public object id;
        public object target;
        public TweenCallback onUpdate;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal bool autoKill = true;
        internal Sequence sequenceParent;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        bool scheduled;

        // Time since the start (loops included), the current loop and the time inside it.
        internal float elapsed;
        internal int loopIndex;
        internal float position;

        internal Tween(Ease ease)
        {
            easeType = ease;
            DOTween.Register(this);
            Schedule();
        }

        /// <summary>Time this tween takes inside a sequence: all its loops.</summary>
        internal float FullDuration => duration * Math.Max(loops, 1);

        internal float LoopedDuration => duration <= 0 ? 0 : loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool IsNested => sequenceParent != null;

        internal abstract void Startup();

        /// <summary>Sets the values for a moment of one loop (pos from 0 to duration).</summary>
        internal abstract void Apply(int loop, float pos, bool callbacks);

        /// <summary>Puts the values back at the start, without callbacks.</summary>
        internal virtual void ResetToStart()
        {
            if (startupDone)
                Apply(0, 0, false);
            loopIndex = 0;
            position = 0;
            elapsed = 0;
            isComplete = false;
        }

        internal float EaseProgress(int loop, float pos)
        {
            float t = duration > 0 ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1)
                t = 1f - t;
            return EaseManager.Evaluate(easeType, null, t, 1f, easeOvershootOrAmplitude, 0f);
        }

        internal void Schedule()
        {
            if (scheduled || !active || IsNested)
                return;
            scheduled = true;
            EngineLoop.Schedule(Step);
        }

        bool Step()
        {
            bool pending = StepFrame(Time.deltaTime);
            if (!pending)
                scheduled = false;
            return !pending;
        }

        /// <summary>One frame of a tween that runs on its own; true while it still has time to run.</summary>
        bool StepFrame(float dt)
        {
            if (!active || IsNested || !isPlaying || isComplete)
                return false;
            if (TargetGone())
            {
                DoKill(false);
                return false;
            }
            MoveTo(elapsed + dt, true);
            return active && isPlaying && !isComplete;
        }

        // Safe mode: a tween whose target object was destroyed is killed.
        bool TargetGone()
        {
            return target is UnityEngine.Object o && o == null;
        }

        /// <summary>Moves to the time `to`, running the callbacks of the time passed.
        /// callbacks: whether a sequence's inner callbacks and its nested tweens' callbacks run.</summary>
        internal void MoveTo(float to, bool callbacks)
        {
            if (!active)
                return;
            bool own = callbacks || !IsNested;
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            int loopCount = duration > 0 ? loops : 1;
            float total = LoopedDuration;
            bool complete = to >= total - Epsilon;
            if (complete)
                to = total;
            if (to < 0)
                to = 0;
            int newLoop;
            float newPos;
            if (complete)
            {
                newLoop = loopCount - 1;
                newPos = Math.Max(duration, 0);
            }
            else
            {
                newLoop = (int)(to / duration);
                newPos = to - newLoop * duration;
            }

            if (to < elapsed)
            {
                // Going back (a sequence rewinding or playing backwards): no loop callbacks.
                isComplete = false;
                loopIndex = newLoop;
                position = newPos;
                elapsed = to;
                Apply(loopIndex, position, callbacks);
            }
            else
            {
                while (loopIndex < newLoop)
                {
                    Apply(loopIndex, duration, callbacks);
                    if (!active)
                        return;
                    loopIndex++;
                    StartLoop(loopIndex);
                }
                position = newPos;
                elapsed = to;
                Apply(loopIndex, position, callbacks);
            }
            if (!active)
                return;
            if (own)
                Fire(onUpdate);
            if (complete && !isComplete && active)
            {
                isComplete = true;
                if (!IsNested)
                    isPlaying = false;
                if (own)
                    Fire(onComplete);
                if (autoKill && !IsNested && active && isComplete)
                    DoKill(false);
            }
        }

        /// <summary>Called when a new loop begins (a sequence rewinds its content for Restart loops).</summary>
        internal virtual void StartLoop(int loop)
        {
        }

        /// <summary>Driven by a parent sequence: local is the time since this tween's slot began.</summary>
        internal void GotoLocal(float local, bool callbacks)
        {
            if (!active)
                return;
            if (local < 0)
            {
                if (startupDone && (elapsed > 0 || isComplete))
                    MoveTo(0, callbacks);
                return;
            }
            if (isComplete && local >= LoopedDuration)
                return;
            MoveTo(local, callbacks);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- control, used by TweenExtensions and DOTween ----

        internal void DoPlay()
        {
            if (!active || IsNested || isPlaying || isComplete)
                return;
            isPlaying = true;
            Schedule();
        }

        internal void DoPause()
        {
            if (!active || IsNested)
                return;
            isPlaying = false;
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || IsNested || (loops < 0 && duration > 0))
                return;
            MoveTo(LoopedDuration, withCallbacks);
        }

        internal void DoKill(bool complete)
        {
            if (!active || IsNested)
                return;
            if (complete)
                DoComplete(false);
            if (active)
                MarkKilled(true);
        }

        internal virtual void MarkKilled(bool withCallback)
        {
            active = false;
            isPlaying = false;
            DOTween.Unregister(this);
            if (withCallback)
                Fire(onKill);
        }
    }
}
