// Stand-in for UnityEngine.EventSystems.RaycastResult: what a pointer ray hit (nothing is rendered, so it stays empty unless set).
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }

        public bool isValid => module != null && gameObject != null;

        public void Clear()
        {
            this = default;
        }
    }
}
