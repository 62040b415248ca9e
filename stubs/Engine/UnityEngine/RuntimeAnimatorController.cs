// Stand-in for UnityEngine.RuntimeAnimatorController: the state machine asset of an Animator, here only its clips.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
