// Stand-in for UnityEngine.Sprite: an empty named image asset (its rect is zero).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; }
        public Texture2D texture { get; }
    }
}
