// Stand-in for UnityEngine.RectTransform: a Transform with a UI rectangle (anchors, pivot, anchoredPosition, sizeDelta) kept as plain values.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => m_AnchorMin = value;
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => m_AnchorMax = value;
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => m_AnchoredPosition = value;
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            // This setter only stores the value. When the size changes, Unity also sends
            // OnRectTransformDimensionsChange to the object's behaviours, which this stub never
            // does.
            set => m_SizeDelta = value;
        }

        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                var cur = offsetMin;
                float dx = value.x - cur.x, dy = value.y - cur.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * (1f - m_Pivot.x), m_AnchoredPosition.y + dy * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            set
            {
                var cur = offsetMax;
                float dx = value.x - cur.x, dy = value.y - cur.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * m_Pivot.x, m_AnchoredPosition.y + dy * m_Pivot.y);
            }
        }

        /// <summary>The rectangle in local space: its size is sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect
        {
            get
            {
                var size = Size;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 ParentSize => m_Parent is RectTransform p ? p.Size : new Vector2(0f, 0f);

        Vector2 Size
        {
            get
            {
                var ps = ParentSize;
                return new Vector2(m_SizeDelta.x + ps.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + ps.y * (m_AnchorMax.y - m_AnchorMin.y));
            }
        }

        // Where anchoredPosition (0,0) lies in the parent's local space.
        Vector2 AnchorReference
        {
            get
            {
                if (!(m_Parent is RectTransform p))
                    return new Vector2(0f, 0f);
                var pr = p.rect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            var r = AnchorReference;
            return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            var r = AnchorReference;
            m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
            m_LocalPosition = value;
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            if (axis == Axis.Horizontal)
                m_SizeDelta = new Vector2(size - ps.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
            else
                m_SizeDelta = new Vector2(m_SizeDelta.x, size - ps.y * (m_AnchorMax.y - m_AnchorMin.y));
        }

        /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4)
                return;
            for (int i = 0; i < 4; i++)
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
