using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SecondLife.UI.Mono
{
    /// <summary>
    /// 2D精灵点击
    /// Makes a sprite of the scene take taps: OnMouSeDown runs when it is tapped.
    /// </summary>
    public class Sprite2DEvent : MonoBehaviour, IPointerClickHandler
    {
        public Action OnMouSeDown;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnMouSeDown?.Invoke();
        }
    }
}
