// Stand-in for UnityEngine.EventSystems.EventSystem: keeps the selected UI object and tells the old and the new one (OnDeselect, OnSelect).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        // The game's scene always has one; when none exists yet, one is made on first use.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    var go = new GameObject("EventSystem");
                    var es = go.AddComponent<EventSystem>();
                    if (s_Current == null)
                        s_Current = es;
                }
                return s_Current;
            }
            set => s_Current = value;
        }

        // The current EventSystem if there is one, without making one.
        internal static EventSystem existing => s_Current == null ? null : s_Current;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Like Unity: the old selection gets OnDeselect, the new one OnSelect.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                if (m_CurrentSelected != null)
                    ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                if (m_CurrentSelected != null)
                    ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null)
                s_Current = this;
        }

        protected override void OnDisable()
        {
            if (ReferenceEquals(s_Current, this))
                s_Current = null;
            base.OnDisable();
        }
    }
}
