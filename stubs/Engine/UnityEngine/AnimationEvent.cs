// Stand-in for UnityEngine.AnimationEvent: a named call placed at a time on an animation clip.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }
}
