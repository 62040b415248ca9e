// Stand-in for DG.Tweening.TweenSettingsExtensions: the chained settings of a tween and the building of sequences.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null && t.active)
                t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.active)
                t.id = objectId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active)
                t.target = target;
            return t;
        }

        /// <summary>The tween is killed when gameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            if (t != null && t.active)
                t.linkTarget = gameObject;
            return t;
        }

        /// <summary>loops: the number of cycles, -1 for endless.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.isComplete)
                t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            SetLoops(t, loops);
            if (t != null && t.active)
                t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active)
                t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.startupDone)
                t.delay = Math.Max(0, delay);
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && t.active && !t.startupDone)
                t.isRelative = isRelative;
            return t;
        }

        /// <summary>Independent (unscaled) update: game time is the same clock here.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;

        /// <summary>Plays the tween from the given end value to the current one (the target jumps to it at once).</summary>
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            if (t != null && t.active)
                t.SetFrom(isRelative);
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onStepComplete = action;
            return t;
        }

        /// <summary>Sets the completion callback, replacing any earlier one.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active)
                s.DoAppend(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active)
                s.DoJoin(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active)
                s.InsertTween(atPosition, t);
            return s;
        }

        public static Sequence Prepend(this Sequence s, Tween t)
        {
            if (s != null && s.active)
                s.DoPrepend(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active)
                s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s != null && s.active)
                s.DoPrependInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active)
                s.DoInsertCallback(s.duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && s.active)
                s.DoInsertCallback(atPosition, callback);
            return s;
        }
    }
}
