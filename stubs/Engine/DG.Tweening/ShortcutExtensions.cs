// Stand-in for DG.Tweening.ShortcutExtensions: the DO... tween shortcuts of Transform, Material and Component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec3(target, () => target.localPosition, v => target.localPosition = WithX(target.localPosition, v.x), new Vector3(endValue, 0, 0), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Vec3(target, () => target.localPosition, v => target.localPosition = WithY(target.localPosition, v.y), new Vector3(0, endValue, 0), duration, snapping);

        /// <summary>
        /// This stub ignores pathMode and gizmoColor and passes only pathType, the points and
        /// resolution on to the Path; DOTween keeps the mode in the tween's path options and uses
        /// the color to draw the path in the editor.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => OnPath(target, () => target.localPosition, v => target.localPosition = v, new Path(pathType, path, resolution), duration);

        /// <summary>
        /// pathMode is ignored in this stub, unlike DOTween, which stores it in the tween's path
        /// options.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Path path, float duration, PathMode pathMode = PathMode.Full3D)
            => OnPath(target, () => target.localPosition, v => target.localPosition = v, path, duration);

        // ---- Transform: scale and rotation ----

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, q => target.rotation = q, endValue, duration, TweenPlugins.Rotation(mode));
            t.target = target;
            return t;
        }

        // ---- Transform: shakes (deterministic; they end where they started) ----

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Around(target, () => target.localScale, v => target.localScale = v, TweenPlugins.Shake(new Vector3(strength, strength, strength), vibrato, fadeOut), duration);

        // ---- Material ----

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, c => target.color = WithAlpha(target.color, c.a), new Color(0, 0, 0, endValue), duration);
            t.target = target;
            return t;
        }

        // ---- Component ----

        /// <summary>Kills the tweens whose target is this component (completing them first when complete is true).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // ---- helpers shared with the module classes ----

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping)
        {
            DOSetter<Vector3> write = snapping ? (v => setter(Snap(v))) : setter;
            var t = DOTween.To(getter, write, endValue, duration);
            t.target = target;
            return t;
        }

        internal static Tweener Around(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Func<float, Vector3> offset, float duration)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, Vector3.zero, duration, TweenPlugins.Around(offset));
            t.easeType = Ease.Linear;
            t.target = target;
            return t;
        }

        static TweenerCore<Vector3, Path, PathOptions> OnPath(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Path path, float duration)
        {
            var t = new TweenerCore<Vector3, Path, PathOptions>(getter, setter, path, duration, TweenPlugins.PathPlugin);
            t.target = target;
            return t;
        }

        internal static Vector3 Snap(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));

        internal static Vector3 WithX(Vector3 v, float x) => new Vector3(x, v.y, v.z);

        internal static Vector3 WithY(Vector3 v, float y) => new Vector3(v.x, y, v.z);

        internal static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}
