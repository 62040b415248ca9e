// Stand-in for UnityEngine.UI.Image: a sprite graphic with its fill settings (fillAmount kept within 0..1).
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// No SetNativeSize here, so Graphic's empty one runs; Unity's Image sizes the rect to its
    /// sprite.
    /// </summary>
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        public enum OriginHorizontal
        {
            Left,
            Right
        }

        public enum OriginVertical
        {
            Bottom,
            Top
        }

        public enum Origin90
        {
            BottomLeft,
            TopLeft,
            TopRight,
            BottomRight
        }

        public enum Origin180
        {
            Bottom,
            Left,
            Top,
            Right
        }

        private Sprite m_Sprite;
        private Sprite m_OverrideSprite;
        private Type m_Type = Type.Simple;
        private FillMethod m_FillMethod = FillMethod.Radial360;
        private float m_FillAmount = 1f;
        private int m_FillOrigin;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite;
            set => m_OverrideSprite = value;
        }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        public FillMethod fillMethod
        {
            get => m_FillMethod;
            set
            {
                if (m_FillMethod == value)
                    return;
                m_FillMethod = value;
                m_FillOrigin = 0;
            }
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Math.Clamp(value, 0f, 1f);
        }

        public int fillOrigin
        {
            get => m_FillOrigin;
            set => m_FillOrigin = value;
        }
    }
}
