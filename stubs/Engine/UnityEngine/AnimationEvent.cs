// Stand-in for UnityEngine.AnimationEvent: the function to call at a time of a clip, with its parameters.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
    }
}
