// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy;

        // MonoBehaviour sends OnEnable/OnDisable from here.
        internal virtual void OnEnabledChanged()
        {
        }
    }
}
