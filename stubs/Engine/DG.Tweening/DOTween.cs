// Stand-in for DG.Tweening.DOTween: makes tweens and sequences and controls the running ones by target or id.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // The tweens that run on their own (nested ones belong to their sequence), alive until killed.
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Register(Tween tween) => tweens.Add(tween);

        internal static void Unregister(Tween tween) => tweens.Remove(tween);

        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, TweenPlugins.FloatPlugin);

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, TweenPlugins.IntPlugin);

        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
            => new TweenerCore<long, long, NoOptions>(getter, setter, endValue, duration, TweenPlugins.LongPlugin);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, TweenPlugins.Vector2Plugin);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, TweenPlugins.Vector3Plugin);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, TweenPlugins.ColorPlugin);

        /// <summary>A virtual tween: a float that runs from startValue to endValue, passed to setter each frame.</summary>
        public static TweenerCore<float, float, FloatOptions> To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float value = startValue;
            return To(() => value, v =>
            {
                value = v;
                setter(v);
            }, endValue, duration);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var tween in Matching(targetOrId))
            {
                tween.DoKill(complete);
                n++;
            }
            return n;
        }

        public static int Pause(object targetOrId)
        {
            int n = 0;
            foreach (var tween in Matching(targetOrId))
            {
                if (!tween.isPlaying)
                    continue;
                tween.DoPause();
                n++;
            }
            return n;
        }

        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (var tween in Matching(targetOrId))
            {
                if (tween.isPlaying || tween.isComplete)
                    continue;
                tween.DoPlay();
                n++;
            }
            return n;
        }

        /// <summary>Kills every tween without callbacks and forgets them (a fresh start).</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored here. In DOTween, true also destroys DOTween's own
            // object and resets its settings, so it must be initialized again.
            foreach (var tween in tweens.ToArray())
                tween.MarkKilled(false);
            tweens.Clear();
        }

        static List<Tween> Matching(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId == null)
                return found;
            foreach (var tween in tweens)
            {
                if (ReferenceEquals(tween.target, targetOrId) || (tween.id != null && tween.id.Equals(targetOrId)))
                    found.Add(tween);
            }
            return found;
        }
    }
}
