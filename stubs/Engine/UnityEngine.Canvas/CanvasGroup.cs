// Stand-in for UnityEngine.CanvasGroup: alpha, interactable and raycast blocking for a UI subtree (Selectable.IsInteractable reads it).
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = System.Math.Clamp(value, 0f, 1f);
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}
