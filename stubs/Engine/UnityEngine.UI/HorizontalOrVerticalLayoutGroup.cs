// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup: spacing and the child control/expand flags of a row or column.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float m_Spacing;
        private bool m_ChildForceExpandWidth = true;
        private bool m_ChildForceExpandHeight = true;
        private bool m_ChildControlWidth = true;
        private bool m_ChildControlHeight = true;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public bool childForceExpandWidth
        {
            get => m_ChildForceExpandWidth;
            set => m_ChildForceExpandWidth = value;
        }

        public bool childForceExpandHeight
        {
            get => m_ChildForceExpandHeight;
            set => m_ChildForceExpandHeight = value;
        }

        public bool childControlWidth
        {
            get => m_ChildControlWidth;
            set => m_ChildControlWidth = value;
        }

        public bool childControlHeight
        {
            get => m_ChildControlHeight;
            set => m_ChildControlHeight = value;
        }
    }
}
