// Stand-in for UnityEngine.UI.GridLayoutGroup: a grid layout's cell size, spacing and constraint (stored; children are not moved).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1,
            FixedRowCount = 2
        }

        private Vector2 m_CellSize = new Vector2(100f, 100f);
        private Vector2 m_Spacing = new Vector2(0f, 0f);
        private Constraint m_Constraint = Constraint.Flexible;
        private int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public Constraint constraint
        {
            get => m_Constraint;
            set => m_Constraint = value;
        }

        public int constraintCount
        {
            get => m_ConstraintCount;
            set => m_ConstraintCount = value < 1 ? 1 : value;
        }
    }
}
