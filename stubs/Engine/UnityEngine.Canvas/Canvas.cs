// Stand-in for UnityEngine.Canvas: a UI canvas's render mode, camera and sorting (stored; nothing is drawn).
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        private int m_SortingOrder;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public Camera worldCamera { get; set; }

        public bool overrideSorting { get; set; }

        // Unity keeps the order in a 16-bit range.
        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = System.Math.Clamp(value, short.MinValue, short.MaxValue);
        }

        public string sortingLayerName { get; set; } = "Default";

        public float planeDistance { get; set; } = 100f;

        public float scaleFactor { get; set; } = 1f;

        public static void ForceUpdateCanvases()
        {
        }
    }
}
