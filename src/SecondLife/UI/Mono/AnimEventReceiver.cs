using System.Collections.Generic;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;

namespace SecondLife.UI.Mono
{
    /// <summary>
    /// 动画事件接收
    /// Sends the animation events added from code as UI messages. While its animator is enabled the clips play
    /// from the moment it was enabled, and each event is sent once when its time has come; disabling the animator
    /// starts them over.
    /// </summary>
    public class AnimEventReceiver : MonoBehaviour
    {
        private readonly HashSet<AnimationEvent> m_Sent = new HashSet<AnimationEvent>();

        private float m_PlayTime;

        private void Update()
        {
            var animator = GetComponent<Animator>();
            if (animator == null || !animator.enabled)
            {
                m_PlayTime = 0;
                m_Sent.Clear();
                return;
            }
            m_PlayTime += Time.deltaTime;
            foreach (var clip in AnimationHelper.ClipsOf(animator))
            {
                foreach (var evt in clip.events)
                {
                    if (evt.functionName == AnimationHelper.EventFunction && evt.time <= m_PlayTime && m_Sent.Add(evt))
                    {
                        OnAnimEvent(evt.stringParameter);
                    }
                }
            }
        }

        /// <summary>Called by an animation event: sends its name as a UI message.</summary>
        public void OnAnimEvent(string eventName)
        {
            CoreHotFix.UI.SendUIMessage(eventName);
        }
    }
}
