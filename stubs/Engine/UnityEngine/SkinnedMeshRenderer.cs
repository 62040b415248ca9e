// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a rigged mesh; draws nothing.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
