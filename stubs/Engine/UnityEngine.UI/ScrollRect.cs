// Stand-in for UnityEngine.UI.ScrollRect: a scroll view whose content, viewport and horizontal position (moved by its horizontal bar or a drag) are stored; nothing moves by itself.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private RectTransform m_Content;
        private RectTransform m_Viewport;
        private bool m_Horizontal = true;
        private bool m_Vertical = true;
        private Scrollbar m_HorizontalScrollbar;
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        // Starts at the left, where a freshly laid out scroll view shows its content.
        private float m_HorizontalPosition;
        private bool m_LookedForParts;
        private bool m_LookedForHorizontalBar;
        private float m_DragStartX;
        private float m_DragStartPosition;

        // A prefab's scroll view has Viewport/Content: inside a placeholder Find makes them; in objects made in
        // code Find only finds what is there, so a bare ScrollRect keeps a null content, as in Unity.
        private void LookForParts()
        {
            if (m_LookedForParts)
                return;
            m_LookedForParts = true;
            if (m_Content == null)
            {
                var content = transform.Find("Viewport/Content") as RectTransform;
                if (content != null)
                {
                    m_Content = content;
                    if (m_Viewport == null)
                        m_Viewport = content.parent as RectTransform;
                }
            }
        }

        private Scrollbar LookForBar(string childName)
        {
            var node = transform.Find(childName);
            return node != null ? node.GetComponent<Scrollbar>() : null;
        }

        protected override void Awake()
        {
            base.Awake();
            LookForParts();
        }

        public RectTransform content
        {
            get
            {
                LookForParts();
                return m_Content;
            }
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get
            {
                LookForParts();
                return m_Viewport;
            }
            set => m_Viewport = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        // A scroll view that code asks for its bar had one in its prefab ("Scrollbar Horizontal"); see LookForParts.
        public Scrollbar horizontalScrollbar
        {
            get
            {
                if (m_HorizontalScrollbar == null && !m_LookedForHorizontalBar)
                {
                    m_LookedForHorizontalBar = true;
                    SetBar(LookForBar("Scrollbar Horizontal"));
                }
                return m_HorizontalScrollbar;
            }
            set => SetBar(value);
        }

        // Like Unity: moving the bar scrolls the view; the listener is a runtime one, so OnEnable adds it again on a copy.
        private void SetBar(Scrollbar bar)
        {
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            m_HorizontalScrollbar = bar;
            if (bar == null)
                return;
            bar.SetValueWithoutNotify(m_HorizontalPosition);
            if (isActiveAndEnabled)
                bar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        // Stores the position, moves the bar to match and reports the change through onValueChanged
        // (the vertical position stays at the top, 1).
        protected virtual void SetHorizontalNormalizedPosition(float value)
        {
            if (m_HorizontalPosition == value)
                return;
            m_HorizontalPosition = value;
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(new Vector2(m_HorizontalPosition, 1f));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            base.OnDisable();
        }

        // A horizontal drag scrolls the view as the finger moves. With no layout here, the content is taken as a row of its
        // active children, each one screen wide: a drag across the screen scrolls one child on (nothing is moved, the
        // position and its bar are).
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            m_DragStartX = eventData.position.x;
            m_DragStartPosition = m_HorizontalPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            int children = 0;
            for (int i = 0; content != null && i < content.childCount; i++)
            {
                if (content.GetChild(i).gameObject.activeSelf)
                    children++;
            }
            if (!m_Horizontal || children < 2)
                return;
            float screens = (eventData.position.x - m_DragStartX) / Screen.width;
            SetHorizontalNormalizedPosition(Mathf.Clamp01(m_DragStartPosition - screens / (children - 1)));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }
}
