// Stand-in for UnityEngine.UI.CanvasScaler: how the canvas scales with the screen (stored; the screen is fixed here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        private float m_MatchWidthOrHeight;
        private float m_ScaleFactor = 1f;

        public ScaleMode uiScaleMode
        {
            get => m_UiScaleMode;
            set => m_UiScaleMode = value;
        }

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }

        public ScreenMatchMode screenMatchMode
        {
            get => m_ScreenMatchMode;
            set => m_ScreenMatchMode = value;
        }

        public float matchWidthOrHeight
        {
            get => m_MatchWidthOrHeight;
            set => m_MatchWidthOrHeight = value;
        }

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set => m_ScaleFactor = value;
        }
    }
}
