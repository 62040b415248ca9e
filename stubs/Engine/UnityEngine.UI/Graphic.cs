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
        private CanvasRenderer m_CanvasRenderer;

        // Unity's shared default UI material: code that changes it changes it for every graphic, as in Unity.
        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material { name = "Default UI Material" };

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Color color
        {
            get => m_Color;
            set
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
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

        // The CanvasRenderer holds the cross-fade color, apart from color, as in Unity.
        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    var found = gameObject.GetComponents<CanvasRenderer>();
                    m_CanvasRenderer = found.Length > 0 ? found[0] : gameObject.AddComponent<CanvasRenderer>();
                }
                return m_CanvasRenderer;
            }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        // Fades finish at once: there are no frames to draw in between.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
                return;
            var current = canvasRenderer.GetColor();
            canvasRenderer.SetColor(new Color(
                useRGB ? targetColor.r : current.r,
                useRGB ? targetColor.g : current.g,
                useRGB ? targetColor.b : current.b,
                useAlpha ? targetColor.a : current.a));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }
}
