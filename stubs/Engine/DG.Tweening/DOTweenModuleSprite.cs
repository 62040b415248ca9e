// Stand-in for DG.Tweening.DOTweenModuleSprite: the DO... tween shortcuts of SpriteRenderer.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        /// <summary>Fades the alpha of the colour only; the other channels stay as they are.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, c => target.color = ShortcutExtensions.WithAlpha(target.color, c.a), new Color(0, 0, 0, endValue), duration);
            t.target = target;
            return t;
        }
    }
}
