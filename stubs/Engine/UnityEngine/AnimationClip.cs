// Stand-in for UnityEngine.AnimationClip: a named clip of a length with its animation events; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set
            {
                m_Events.Clear();
                m_Events.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
    }
}
