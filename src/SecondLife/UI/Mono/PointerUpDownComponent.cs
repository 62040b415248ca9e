using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SecondLife.UI.Mono
{
    /// <summary>
    /// 按下抬起
    /// Makes a UI node tell when a finger goes down on it and when it lifts: a hold.
    /// </summary>
    public class PointerUpDownComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private Action m_OnDown;

        private Action m_OnUp;

        /// <summary>onDown runs when a finger goes down on the node, onUp when it lifts (in place of those set before).</summary>
        public void Init(Action onDown, Action onUp)
        {
            m_OnDown = onDown;
            m_OnUp = onUp;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_OnDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_OnUp?.Invoke();
        }
    }
}
