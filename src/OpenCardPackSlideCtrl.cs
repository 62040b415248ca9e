using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HotFixUIForm
{
    /// <summary>
    /// 开卡包滑动
    /// The strip along the top of a card pack: swiping across it (SlideDistance or more, either way) tears the pack
    /// open and calls the finish callback once; the touch marker follows the finger meanwhile.
    /// </summary>
    public class OpenCardPackSlideCtrl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float SlideDistance = 300f;

        private Action m_FinishCallback;

        private Vector2 m_StartPointer;

        private RectTransform m_Touch;

        private Vector2 m_TouchStart;

        /// <summary>Waits for the swipe that opens the pack; finish is called when it comes.</summary>
        public void InitFinishCB(Action finish)
        {
            m_FinishCallback = finish;
            m_Touch = (RectTransform)transform.Find("Touch");
        }

        /// <summary>Stops waiting for the swipe.</summary>
        public void StopAllAsyncProcedure()
        {
            m_FinishCallback = null;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_StartPointer = eventData.position;
            m_TouchStart = m_Touch != null ? m_Touch.anchoredPosition : Vector2.zero;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Touch != null && m_FinishCallback != null)
            {
                m_Touch.anchoredPosition = m_TouchStart + new Vector2(eventData.position.x - m_StartPointer.x, 0);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_FinishCallback == null || Mathf.Abs(eventData.position.x - m_StartPointer.x) < SlideDistance)
            {
                return;
            }
            var finish = m_FinishCallback;
            m_FinishCallback = null;
            finish();
        }
    }
}
