// Stand-in for DG.Tweening.DOTweenModuleUI: the DO... tween shortcuts of the UI (CanvasGroup, Graphic, Image, RectTransform).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration);
            t.target = target;
            return t;
        }

        /// <summary>Fades the alpha of the colour only; the other channels stay as they are.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, c => target.color = ShortcutExtensions.WithAlpha(target.color, c.a), new Color(0, 0, 0, endValue), duration);
            t.target = target;
            return t;
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Math.Max(0f, Math.Min(1f, endValue));
            var t = DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration);
            t.target = target;
            return t;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(v.x, target.anchoredPosition.y),
                new Vector2(endValue, 0), duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.y),
                new Vector2(0, endValue), duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Vec2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);

        static TweenerCore<Vector2, Vector2, VectorOptions> Vec2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, bool snapping)
        {
            DOSetter<Vector2> write = snapping ? (v => setter(new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)))) : setter;
            var t = DOTween.To(getter, write, endValue, duration);
            t.target = target;
            return t;
        }
    }
}
