// Stand-in for UnityEngine.Rendering.VolumeParameter and VolumeParameter<T>: a post-processing setting with an override flag and a stored value.
namespace UnityEngine.Rendering
{
    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }

        public virtual void Override(object value) => overrideState = true;
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        public VolumeParameter() : this(default, false)
        {
        }

        protected VolumeParameter(T value, bool overrideState)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => m_Value;
            set => m_Value = value;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(VolumeParameter<T> prop) => prop.m_Value;

        public override string ToString() => $"{value} ({overrideState})";
    }
}
