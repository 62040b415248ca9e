// Stand-in for UnityEngine.Rendering.FloatParameter: a float post-processing setting.
namespace UnityEngine.Rendering
{
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }
}
