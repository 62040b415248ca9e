// Stand-in for UnityEngine.UI.LayoutElement: the preferred sizes a layout group would honour (-1 = unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        private float m_PreferredWidth = -1f;
        private float m_PreferredHeight = -1f;

        public virtual float preferredWidth
        {
            get => m_PreferredWidth;
            set => m_PreferredWidth = value;
        }

        public virtual float preferredHeight
        {
            get => m_PreferredHeight;
            set => m_PreferredHeight = value;
        }
    }
}
