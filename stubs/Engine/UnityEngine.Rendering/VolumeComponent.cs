// Stand-in for UnityEngine.Rendering.VolumeComponent: one post-processing effect inside a VolumeProfile.
namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; } = true;
    }
}
