// Stand-in for UnityEngine.AnimationClip: a named clip with a length and the animation events added to it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get; set; }
        public float frameRate { get; set; } = 60f;

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set
            {
                eventList.Clear();
                if (value != null) eventList.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt) => eventList.Add(evt);
    }
}
