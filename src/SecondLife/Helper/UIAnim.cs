using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityExtension;

namespace SecondLife.Helper
{
    /// <summary>
    /// UI动画
    /// The fades of the panels (through the CanvasGroup of the panel's GameObject) and the small animations of
    /// changing values; all run on game time.
    /// </summary>
    public static class UIAnim
    {
        private const float FadeDuration = 0.3f;

        /// <summary>How high the arrow of a changed value rises, and the time of one rise or fall.</summary>
        private const float ArrowHeight = 10f;

        private const float ArrowStepDuration = 0.25f;

        /// <summary>The arrow rises and falls this many times: 2.5 seconds, the time the value bars take.</summary>
        private const int ArrowSteps = 10;

        /// <summary>
        /// 渐显
        /// Fades the panel in and then lets it take input again (a HideFade had stopped that). fromTransparent starts
        /// the fade from alpha 0, else from the alpha it has. blockInput keeps the panel from input while it fades.
        /// A task given is waited for: while the panel fades in when fadeWhileLoading, else before the fade starts,
        /// so that the panel appears already filled.
        /// </summary>
        public static async UniTask ShowFade(this GameObject panel, UniTask? task = null, bool blockInput = true,
            bool fadeWhileLoading = true, bool fromTransparent = true)
        {
            var canvasGroup = panel.GetOrAddComponent<CanvasGroup>();
            canvasGroup.DOKill();
            if (fromTransparent)
            {
                canvasGroup.alpha = 0;
            }
            if (blockInput)
            {
                canvasGroup.blocksRaycasts = false;
            }
            if (task.HasValue && !fadeWhileLoading)
            {
                await task.Value;
            }
            var fade = canvasGroup.DOFade(1, FadeDuration).ToUniTask();
            if (task.HasValue && fadeWhileLoading)
            {
                await UniTask.WhenAll(fade, task.Value);
            }
            else
            {
                await fade;
            }
            canvasGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// 渐隐
        /// Stops the panel taking input and fades it out; the panel stays active (ShowFade brings it back).
        /// </summary>
        public static async UniTask HideFade(this GameObject panel)
        {
            var canvasGroup = panel.GetOrAddComponent<CanvasGroup>();
            canvasGroup.DOKill();
            canvasGroup.blocksRaycasts = false;
            await canvasGroup.DOFade(0, FadeDuration);
        }

        /// <summary>
        /// Shows the arrow of a changed value and lets it rise and fall for 2.5 seconds; when the sequence ends or
        /// is killed, the arrow is back in its place and hidden.
        /// </summary>
        public static Sequence UpAndDown(Transform arrow)
        {
            float y = arrow.localPosition.y;
            arrow.gameObject.SetActive(true);
            return DOTween.Sequence()
                .Append(arrow.DOLocalMoveY(y + ArrowHeight, ArrowStepDuration).SetLoops(ArrowSteps, LoopType.Yoyo))
                .OnKill(() =>
                {
                    var position = arrow.localPosition;
                    position.y = y;
                    arrow.localPosition = position;
                    arrow.gameObject.SetActive(false);
                });
        }

        /// <summary>Counts the number shown in the text from from to to over duration seconds.</summary>
        public static void NumberChangeInText(int from, int to, float duration, TMP_Text text)
        {
            DOTween.To(value => text.text = Mathf.RoundToInt(value).ToString(), from, to, duration);
        }
    }
}
