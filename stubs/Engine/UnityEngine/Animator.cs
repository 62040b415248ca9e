// Stand-in for UnityEngine.Animator: stores parameters and records the states it was told to play; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        /// <summary>Stand-in helper: every state name passed to Play, in order.</summary>
        public List<string> PlayedStates { get; private set; } = new List<string>();

        /// <summary>Stand-in helper: the state last passed to Play (null before any).</summary>
        public string CurrentState { get; private set; }

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
            PlayedStates.Add(stateName);
        }

        public void SetTrigger(string name) => triggers.Add(name);

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void Update(float deltaTime)
        {
        }
    }
}
