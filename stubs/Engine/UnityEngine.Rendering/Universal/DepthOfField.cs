// Stand-in for UnityEngine.Rendering.Universal.DepthOfField: the URP depth-of-field effect's settings, stored only.
namespace UnityEngine.Rendering.Universal
{
    public sealed class DepthOfField : VolumeComponent
    {
        public ClampedFloatParameter focalLength = new ClampedFloatParameter(50f, 1f, 300f);
    }
}
