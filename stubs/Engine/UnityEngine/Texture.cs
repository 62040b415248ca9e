// Stand-in for UnityEngine.Texture: an image asset that only knows its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
