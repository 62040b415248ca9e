// Stand-in for UnityEngine.RuntimeAnimatorController: the clips of an animator's states.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
