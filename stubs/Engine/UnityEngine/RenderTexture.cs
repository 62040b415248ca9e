// Stand-in for UnityEngine.RenderTexture: a render target that only keeps its size and descriptor; temporaries are plain new ones.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        /// <summary>Stand-in: an empty 0 x 0 render texture, for loaders that make assets by name.</summary>
        public RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public RenderTexture(RenderTextureDescriptor desc) : this(desc.width, desc.height, desc.depthBufferBits)
        {
            descriptor = desc;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public bool sRGB => descriptor.sRGB;
        public RenderTextureDescriptor descriptor { get; set; }

        public void Release()
        {
        }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) =>
            GetTemporary(new RenderTextureDescriptor(width, height) { depthBufferBits = depthBuffer });

        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            return new RenderTexture(desc) { name = "TempBuffer" };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
