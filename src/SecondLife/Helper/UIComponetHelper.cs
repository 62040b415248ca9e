using System;
using System.Threading;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game.LifeFacial;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SecondLife.Helper
{
    /// <summary>
    /// UI组件助手
    /// Effects on single UI components: typed text, rolling numbers, image alpha and fill; they run on game time.
    /// </summary>
    public static class UIComponetHelper
    {
        /// <summary>
        /// 打字机效果
        /// Types content into the text one character every interval seconds; clearFirst starts from an empty text,
        /// otherwise the characters follow the text already there. onComplete runs when the last character is
        /// typed. Cancelling the token stops the typing where it is, and the task ends without an error.
        /// </summary>
        public static async UniTask DoTypeWriterEffect(TMP_Text text, string content, float interval = 0.1f,
            bool clearFirst = true, Action onComplete = null, CancellationToken token = default)
        {
            string start = clearFirst ? string.Empty : text.text;
            text.text = start;
            for (int i = 1; i <= content.Length; i++)
            {
                if (await UniTask.Delay(TimeSpan.FromSeconds(interval), cancellationToken: token).SuppressCancellationThrow())
                {
                    return;
                }
                text.text = start + content.Substring(0, i);
            }
            onComplete?.Invoke();
        }

        /// <summary>
        /// 数字滚动
        /// Counts the text from from to to, one step every interval seconds. Each number is shown through format
        /// ({0} is the number), or alone when format is empty. Cancelling the token stops the count where it is.
        /// </summary>
        public static async UniTask NumberRoll(TMP_Text text, int from, int to, string format, float interval,
            CancellationToken token)
        {
            int step = Math.Sign(to - from);
            for (int number = from; ; number += step)
            {
                text.text = string.IsNullOrEmpty(format) ? number.ToString() : string.Format(format, number);
                if (number == to)
                {
                    return;
                }
                if (await UniTask.Delay(TimeSpan.FromSeconds(interval), cancellationToken: token).SuppressCancellationThrow())
                {
                    return;
                }
            }
        }

        /// <summary>Sets the image's alpha (0 to 1) and keeps its colour.</summary>
        public static void SetColorAlpha(this Image image, float alpha)
        {
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }

        /// <summary>Fills the favour bar to value, 0 (empty) to 1 (full).</summary>
        public static void SetFavorFill(this Image image, float value)
        {
            image.fillAmount = Mathf.Clamp01(value);
        }

        /// <summary>Shows the sprite in the image, sized to fit within width x height and keep its shape.</summary>
        public static void UseSpriteAndAdaptSize(this Image image, Sprite sprite, float width, float height)
        {
            image.sprite = sprite;
            var rect = sprite != null ? sprite.rect : default;
            if (rect.width <= 0 || rect.height <= 0)
            {
                image.rectTransform.sizeDelta = new Vector2(width, height);
                return;
            }
            float scale = Mathf.Min(width / rect.width, height / rect.height);
            image.rectTransform.sizeDelta = new Vector2(rect.width * scale, rect.height * scale);
        }

        /// <summary>Shows in the raw image the photo of a person with these looks in these clothes (PhotoHelper).</summary>
        public static async UniTask LoadAsyncTextureByAvatarAndCloth(this RawImage rawImage, LifeAvatar avatar, LifePlayer.ClothData cloth)
        {
            var photo = await App.Make<PhotoHelper>().GetPhotoFromAvatarAndCloth(avatar, cloth, rawImage);
            if (rawImage != null)
            {
                rawImage.texture = photo;
            }
        }
    }
}
