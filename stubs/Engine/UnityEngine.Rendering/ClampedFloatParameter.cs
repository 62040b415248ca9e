// Stand-in for UnityEngine.Rendering.ClampedFloatParameter: a float setting kept between min and max.
namespace UnityEngine.Rendering
{
    public class ClampedFloatParameter : FloatParameter
    {
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
            m_Value = Mathf.Clamp(value, min, max);
        }

        public float min { get; set; }
        public float max { get; set; }

        public override float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp(value, min, max);
        }
    }
}
