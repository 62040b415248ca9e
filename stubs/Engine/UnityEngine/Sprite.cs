// Stand-in for UnityEngine.Sprite: a named image asset; empty (rect zero) unless made from a texture by Create.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
        }
    }
}
