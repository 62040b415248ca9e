// Stand-in for UnityEngine.CanvasRenderer: the color a UI graphic's cross-fades set (stored; nothing is drawn).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public Color GetColor() => m_Color;

        public void SetColor(Color color) => m_Color = color;

        public void SetAlpha(float alpha) => m_Color = new Color(m_Color.r, m_Color.g, m_Color.b, alpha);
    }
}
