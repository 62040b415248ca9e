/*
 * Init sets the action and the fill image and must run before the first press. A pointer down
 * starts the press clock at zero, and Update adds frame time, fills the image and fires the action
 * once the clock reaches LongTouchTime. Pointer up, pointer exit and Disable all go through
 * Release, which stops the clock and hides the fill.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SecondLife.UI
{
    /// <summary>
    /// 长按
    /// Runs an action when its object is held down for LongTouchTime seconds; the progress fills an image (child
    /// "LongTouchFill") at the given place as the press goes on. Letting go earlier does nothing.
    /// </summary>
    public class LongTouchUtil : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public const float LongTouchTime = 0.5f;

        private Action m_OnLongTouch;

        private Image m_Fill;

        /// <summary>
        /// Below zero means no press is under way; OnPointerDown sets it to 0 and Release puts it
        /// back to -1.
        /// </summary>
        private float m_PressTime = -1;

        public void Init(Action onLongTouch, EnumLongTouchFillPos fillPos, EnumLongTouchFill fill)
        {
            m_OnLongTouch = onLongTouch;
            // A child image named LongTouchFill is reused when present; otherwise one is made
            // under this object.
            m_Fill = transform.Find("LongTouchFill")?.GetComponent<Image>();
            if (m_Fill == null)
            {
                m_Fill = new GameObject("LongTouchFill", typeof(RectTransform)).AddComponent<Image>();
                m_Fill.transform.SetParent(transform, false);
            }
            m_Fill.type = Image.Type.Filled;
            m_Fill.fillMethod = fill == EnumLongTouchFill.Radial ? Image.FillMethod.Radial360 : Image.FillMethod.Horizontal;
            // The fill sits 60 units above (Top) or below (Bottom) the object's anchored centre.
            m_Fill.rectTransform.anchoredPosition = new Vector2(0, fillPos == EnumLongTouchFillPos.Top ? 60f : -60f);
            m_Fill.fillAmount = 0;
            m_Fill.gameObject.SetActive(false);
        }

        /// <summary>Stops a press under way and takes no more.</summary>
        public void Disable()
        {
            Release();
            enabled = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // After Disable, enabled is false, so a new press starts no clock.
            if (enabled)
            {
                m_PressTime = 0;
                m_Fill?.gameObject.SetActive(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Release();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Sliding the finger off the object counts as letting go, so the clock resets.
            Release();
        }

        private void Update()
        {
            if (m_PressTime < 0)
            {
                return;
            }
            m_PressTime += Time.deltaTime;
            if (m_Fill != null)
            {
                // At 0.25 s into the press, the fill is 0.25 / 0.5 = 0.5.
                m_Fill.fillAmount = Mathf.Clamp01(m_PressTime / LongTouchTime);
            }
            if (m_PressTime >= LongTouchTime)
            {
                // Releasing first makes the action run only once per press; the finger must press
                // again to fire it again.
                Release();
                m_OnLongTouch?.Invoke();
            }
        }

        private void Release()
        {
            m_PressTime = -1;
            if (m_Fill != null)
            {
                m_Fill.gameObject.SetActive(false);
            }
        }
    }
}
