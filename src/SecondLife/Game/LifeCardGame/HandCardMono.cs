using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 手牌拖拽
    /// Lets a hand card of the table be dragged: while dragged it leaves the hand's layout and follows the finger;
    /// let go far enough above the hand, it is slid out (the slide-out action plays or drops it), else it goes back.
    /// </summary>
    public class HandCardMono : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>How far above where the drag began (screen units) a card must be let go to be slid out.</summary>
        private const float SlideOutDistance = 200f;

        private RectTransform m_PanelRect;

        private HorizontalLayoutGroup m_Group;

        private RectTransform m_CardsRoot;

        private Action m_SlideOutAction;

        private Vector2 m_StartPointer;

        private Vector2 m_StartPos;

        private bool m_Dragging;

        public void Init(RectTransform panelRect, HorizontalLayoutGroup group, RectTransform cardsRoot)
        {
            m_PanelRect = panelRect;
            m_Group = group;
            m_CardsRoot = cardsRoot;
        }

        public void SetSlideOutAction(Action action)
        {
            m_SlideOutAction = action;
        }

        /// <summary>Ends a drag under way: the card goes back to its place in the hand.</summary>
        public void Quit()
        {
            if (m_Dragging)
            {
                ((RectTransform)transform).anchoredPosition = m_StartPos;
                m_Group.enabled = true;
                m_Dragging = false;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!enabled)
            {
                return;
            }
            m_Dragging = true;
            m_StartPointer = eventData.position;
            m_StartPos = ((RectTransform)transform).anchoredPosition;
            m_Group.enabled = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Dragging)
            {
                ((RectTransform)transform).anchoredPosition = m_StartPos + (eventData.position - m_StartPointer);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!m_Dragging)
            {
                return;
            }
            bool slideOut = eventData.position.y - m_StartPointer.y >= SlideOutDistance;
            Quit();
            if (slideOut)
            {
                m_SlideOutAction?.Invoke();
            }
        }
    }
}
