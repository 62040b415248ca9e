// Stand-in for UnityEngine.EventSystems.BaseEventData: the data passed with a UI event, tied to its EventSystem.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set
            {
                if (m_EventSystem != null)
                    m_EventSystem.SetSelectedGameObject(value, this);
            }
        }
    }
}
