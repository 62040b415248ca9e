/*
 * Sets or removes the tap action of a GameObject, keeping at most one action per object.
 */
using System;
using UnityEngine;

namespace SecondLife.UI.Mono
{
    /// <summary>
    /// 2D精灵点击扩展
    /// Adds or takes off a sprite's tap action (Sprite2DEvent).
    /// </summary>
    public static class Sprite2DEventExtensions
    {
        public static void AddSprite2DClickEvent(this GameObject gameObject, Action action)
        {
            var events = gameObject.GetComponents<Sprite2DEvent>();
            // The first Sprite2DEvent is reused, and its action is replaced rather than added to.
            var clickEvent = events.Length > 0 ? events[0] : gameObject.AddComponent<Sprite2DEvent>();
            clickEvent.OnMouSeDown = action;
        }

        public static void RemoveSprite2DClickEvent(this GameObject gameObject)
        {
            // Destroys every Sprite2DEvent on the object.
            foreach (var clickEvent in gameObject.GetComponents<Sprite2DEvent>())
            {
                UnityEngine.Object.Destroy(clickEvent);
            }
        }
    }
}
