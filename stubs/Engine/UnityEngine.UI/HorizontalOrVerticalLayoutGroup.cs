// Stand-in for UnityEngine.UI.HorizontalOrVerticalLayoutGroup: the spacing of a row or column.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float m_Spacing;

        public float spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }
    }
}
