// Stand-in for UnityEngine.Canvas: a UI canvas's camera and sorting (stored; nothing is drawn).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        private int m_SortingOrder;

        public Camera worldCamera { get; set; }

        public bool overrideSorting { get; set; }

        // Unity keeps the order in a 16-bit range.
        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = System.Math.Clamp(value, short.MinValue, short.MaxValue);
        }

        public string sortingLayerName { get; set; } = "Default";
    }
}
