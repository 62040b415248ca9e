using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SecondLife.Helper
{
    /// <summary>
    /// 旋转工具
    /// Turns a camera round a model so that the model faces the touch area on screen.
    /// </summary>
    public static class RotateHelper
    {
        public const float RotateDuration = 0.5f;

        /// <summary>
        /// Turns target about axis by the angle (in degrees, one to a tenth of the screen's width) at which the touch
        /// area lies beside the model's point, then runs act.
        /// </summary>
        public static void RotateToPoint(Image touchArea, Transform target, Vector3 point, Vector3 axis, Action act = null)
        {
            float angle = (touchArea.rectTransform.anchoredPosition.x - point.x) / (Screen.width / 10f);
            target.DORotate(target.eulerAngles + axis * angle, RotateDuration).OnComplete(() => act?.Invoke());
        }
    }
}
