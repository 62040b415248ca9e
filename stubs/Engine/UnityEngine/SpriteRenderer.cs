// Stand-in for UnityEngine.SpriteRenderer: keeps its sprite, color, flips and mask interaction; draws nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }
}
