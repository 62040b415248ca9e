// Stand-in for UnityEngine.UI.Graphic: a UI element's color, material and raycast flag; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        private Material m_Material;
        private Color m_Color = Color.white;
        private bool m_RaycastTarget = true;

        // Unity's shared default UI material: code that changes it changes it for every graphic, as in Unity.
        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material { name = "Default UI Material" };

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }

        // Like Unity's RequireComponent(RectTransform): a graphic on a plain Transform gets a RectTransform.
        public RectTransform rectTransform
        {
            get
            {
                var t = transform;
                if (t == null || t is RectTransform)
                    return t as RectTransform;
                return gameObject.AddComponent<RectTransform>();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _ = rectTransform;
        }

        public virtual void SetNativeSize()
        {
        }
    }
}
