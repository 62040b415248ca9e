// Stand-in for UnityEngine.UI.GridLayoutGroup: a grid layout's spacing (stored; children are not moved).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        private Vector2 m_Spacing = new Vector2(0f, 0f);

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }
    }
}
