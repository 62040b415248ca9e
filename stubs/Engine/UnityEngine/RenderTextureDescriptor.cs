// Stand-in for UnityEngine.RenderTextureDescriptor: the size and format settings of a render texture, as a plain value.
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) : this(width, height, GraphicsFormat.R8G8B8A8_UNorm, 0)
        {
        }

        public RenderTextureDescriptor(int width, int height, GraphicsFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
            this.depthBufferBits = depthBufferBits;
            sRGB = colorFormat == GraphicsFormat.R8G8B8A8_SRGB;
        }

        public int width { get; set; }
        public int height { get; set; }
        public int depthBufferBits { get; set; }
        public bool sRGB { get; set; }
    }
}
