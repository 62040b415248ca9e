// Stand-in for UnityEngine.Animator: stores parameters and records the states it was told to play; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>Stand-in helper: every state name passed to Play, in order.</summary>
        public List<string> PlayedStates { get; private set; } = new List<string>();

        /// <summary>Stand-in helper: the state last passed to Play (null before any).</summary>
        public string CurrentState { get; private set; }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public bool isInitialized => true;

        public static int StringToHash(string name)
        {
            // A stable hash, so the same name always gives the same id.
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name)
                    h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
            PlayedStates.Add(stateName);
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>Stand-in helper: whether SetTrigger(name) was called and not reset since.</summary>
        public bool IsTriggerSet(string name) => triggers.Contains(name);

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(CurrentState, speed);

        public void Rebind()
        {
            bools.Clear();
            ints.Clear();
            floats.Clear();
            triggers.Clear();
        }

        public void Update(float deltaTime)
        {
        }
    }
}
