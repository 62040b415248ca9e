// Stand-in for UnityEngine.SpriteRenderer: keeps its sprite, color and size; draws nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }
}
