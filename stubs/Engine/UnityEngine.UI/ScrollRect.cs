// Stand-in for UnityEngine.UI.ScrollRect: a scroll view whose content, viewport and normalized position are stored; nothing moves by itself.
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
        private Scrollbar m_VerticalScrollbar;
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_Velocity;
        // Starts at the top left, where a freshly laid out scroll view shows its content.
        private float m_HorizontalPosition;
        private float m_VerticalPosition = 1f;
        private bool m_LookedForParts;
        private bool m_LookedForHorizontalBar;
        private bool m_LookedForVerticalBar;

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
                    SetBar(ref m_HorizontalScrollbar, LookForBar("Scrollbar Horizontal"), 0);
                }
                return m_HorizontalScrollbar;
            }
            set => SetBar(ref m_HorizontalScrollbar, value, 0);
        }

        public Scrollbar verticalScrollbar
        {
            get
            {
                if (m_VerticalScrollbar == null && !m_LookedForVerticalBar)
                {
                    m_LookedForVerticalBar = true;
                    SetBar(ref m_VerticalScrollbar, LookForBar("Scrollbar Vertical"), 1);
                }
                return m_VerticalScrollbar;
            }
            set => SetBar(ref m_VerticalScrollbar, value, 1);
        }

        // Like Unity: moving a bar scrolls the view; the listener is a runtime one, so OnEnable adds it again on a copy.
        private void SetBar(ref Scrollbar field, Scrollbar bar, int axis)
        {
            UnityAction<float> listener = axis == 0 ? SetHorizontalNormalizedPosition : SetVerticalNormalizedPosition;
            if (field != null)
                field.onValueChanged.RemoveListener(listener);
            field = bar;
            if (field == null)
                return;
            field.SetValueWithoutNotify(axis == 0 ? m_HorizontalPosition : m_VerticalPosition);
            if (isActiveAndEnabled)
                field.onValueChanged.AddListener(listener);
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(m_HorizontalPosition, m_VerticalPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_HorizontalPosition;
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => m_VerticalPosition;
            set => SetNormalizedPosition(value, 1);
        }

        protected virtual void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);

        protected virtual void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        // Stores the position, moves the bar of that axis to match and reports the change through onValueChanged.
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (axis == 0 ? m_HorizontalPosition == value : m_VerticalPosition == value)
                return;
            if (axis == 0)
                m_HorizontalPosition = value;
            else
                m_VerticalPosition = value;
            var bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null)
                bar.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null)
                m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected override void OnDisable()
        {
            if (m_HorizontalScrollbar != null)
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            if (m_VerticalScrollbar != null)
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
            m_Velocity = new Vector2(0f, 0f);
            base.OnDisable();
        }

        // Drags carry no layout here: they only stop any motion, so handlers that listen (triggers) get their events.
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => m_Velocity = new Vector2(0f, 0f);

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }
}
