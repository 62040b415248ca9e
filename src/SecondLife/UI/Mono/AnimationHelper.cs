using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SecondLife.UI.Mono
{
    /// <summary>
    /// 动画助手
    /// Animation events added from code: an event named N on a clip is sent as the UI message N when the clip's
    /// animator reaches its time (the animator's GameObject needs MakeAnimEventAvaliable). An animator whose
    /// controller lacks a clip asked for gets an empty one of that name, so the events added to it still come.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>Where in a clip an event stands: First is a tenth of the way, Fifth half way, Tenth the end.</summary>
        public enum AnimEventTime
        {
            Start = 0,
            First = 1,
            Second = 2,
            Third = 3,
            Fourth = 4,
            Fifth = 5,
            Sixth = 6,
            Seventh = 7,
            Eighth = 8,
            Ninth = 9,
            Tenth = 10,
        }

        /// <summary>The name of the receiver's method the events call.</summary>
        internal const string EventFunction = "OnAnimEvent";

        private static readonly Dictionary<Animator, List<AnimationClip>> s_AddedClips = new Dictionary<Animator, List<AnimationClip>>();

        /// <summary>The animator's clip of this name.</summary>
        public static AnimationClip GetClip(this Animator animator, string name)
        {
            var clip = animator.runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == name);
            if (clip != null)
            {
                return clip;
            }
            if (!s_AddedClips.TryGetValue(animator, out var added))
            {
                s_AddedClips[animator] = added = new List<AnimationClip>();
            }
            clip = added.Find(c => c.name == name);
            if (clip == null)
            {
                clip = new AnimationClip { name = name };
                added.Add(clip);
            }
            return clip;
        }

        /// <summary>The clips of the animator, with those made for it.</summary>
        internal static IEnumerable<AnimationClip> ClipsOf(Animator animator)
        {
            var clips = animator.runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
            return s_AddedClips.TryGetValue(animator, out var added) ? clips.Concat(added) : clips;
        }

        /// <summary>Lets the animator's GameObject take the events added from code.</summary>
        public static void MakeAnimEventAvaliable(this Animator animator)
        {
            if (animator.gameObject.GetComponents<AnimEventReceiver>().Length == 0)
            {
                animator.gameObject.AddComponent<AnimEventReceiver>();
            }
        }

        /// <summary>Adds the event eventName at the time of the clip (a clip takes each name once).</summary>
        public static void CustomAddEvent(this AnimationClip clip, string eventName, AnimEventTime time)
        {
            if (clip.events.Any(e => e.stringParameter == eventName))
            {
                return;
            }
            clip.AddEvent(new AnimationEvent
            {
                functionName = EventFunction,
                stringParameter = eventName,
                time = clip.length * (int)time / (int)AnimEventTime.Tenth,
            });
        }

        /// <summary>Takes every event added from code off the animator's clips.</summary>
        public static void ClearAnimatorAllEvents(Animator animator)
        {
            foreach (var clip in ClipsOf(animator))
            {
                clip.events = clip.events.Where(e => e.functionName != EventFunction).ToArray();
            }
        }
    }
}
