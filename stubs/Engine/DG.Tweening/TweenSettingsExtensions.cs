// Stand-in for DG.Tweening.TweenSettingsExtensions: the chained settings of a tween and the building of sequences.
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

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active)
                t.target = target;
            return t;
        }

        /// <summary>loops: the number of cycles, -1 for endless.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // This stub still changes the loop count of a tween that has already started, as long
            // as it has not completed; in DOTween, SetLoops has no effect once the tween has
            // started.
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

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
                t.onUpdate = action;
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

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active)
                s.DoInsertCallback(s.duration, callback);
            return s;
        }
    }
}
