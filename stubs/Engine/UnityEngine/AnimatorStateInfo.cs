// Stand-in for UnityEngine.AnimatorStateInfo: the state an Animator is in; nothing animates here, so every state has finished (normalizedTime 1).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName, float speed)
        {
            this.stateName = stateName ?? string.Empty;
            this.speed = speed;
        }

        public float normalizedTime => 1f;
        public float length => 0f;
        public float speed { get; }
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(stateName ?? string.Empty);
        public int fullPathHash => Animator.StringToHash("Base Layer." + (stateName ?? string.Empty));
        public bool IsName(string name) => name == stateName || name == "Base Layer." + stateName;
    }
}
