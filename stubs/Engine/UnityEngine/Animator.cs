// Stand-in for UnityEngine.Animator: stores parameters; nothing animates, so Play does nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        /// <summary>
        /// Triggers are only added to a set here and are never reset or consumed, whereas Unity
        /// clears a trigger when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        public void Update(float deltaTime)
        {
        }
    }
}
