// Stand-in for UnityEngine.UI.LayoutGroup: the padding and child alignment of a layout group (stored; children are not moved).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        // Holds the padding so that Object.Instantiate gives the copy its own RectOffset, as Unity's serialized copy would.
        private sealed class PaddingSlot : ICloneOnInstantiate
        {
            public RectOffset value = new RectOffset();

            public object CloneForInstantiate() => new PaddingSlot { value = new RectOffset(value.left, value.right, value.top, value.bottom) };
        }

        private PaddingSlot m_Padding = new PaddingSlot();
        private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding
        {
            get => m_Padding.value;
            set => m_Padding.value = value;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }
    }
}
