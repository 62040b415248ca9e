// Stand-in for UnityEngine.Sprite: an empty named image asset; Sprite.Create keeps its texture and rect.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : string.Empty,
                texture = texture,
                rect = rect,
            };
        }
    }
}
