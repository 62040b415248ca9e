// Stand-in for UnityEngine.SkinnedMeshRenderer: a renderer of a rigged mesh that keeps its mesh and bones; draws nothing.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }
}
