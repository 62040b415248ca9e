// Stand-in for UnityEngine.UI.LayoutElement: the min/preferred/flexible sizes a layout group would honour (-1 = unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        private bool m_IgnoreLayout;
        private float m_MinWidth = -1f;
        private float m_MinHeight = -1f;
        private float m_PreferredWidth = -1f;
        private float m_PreferredHeight = -1f;
        private float m_FlexibleWidth = -1f;
        private float m_FlexibleHeight = -1f;

        public virtual bool ignoreLayout
        {
            get => m_IgnoreLayout;
            set => m_IgnoreLayout = value;
        }

        public virtual float minWidth
        {
            get => m_MinWidth;
            set => m_MinWidth = value;
        }

        public virtual float minHeight
        {
            get => m_MinHeight;
            set => m_MinHeight = value;
        }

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

        public virtual float flexibleWidth
        {
            get => m_FlexibleWidth;
            set => m_FlexibleWidth = value;
        }

        public virtual float flexibleHeight
        {
            get => m_FlexibleHeight;
            set => m_FlexibleHeight = value;
        }
    }
}
