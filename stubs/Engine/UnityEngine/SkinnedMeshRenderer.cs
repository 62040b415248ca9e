// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a rigged mesh that keeps its bones; draws nothing.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
    }
}
