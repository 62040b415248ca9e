using UnityEngine;

namespace WingjoyUtility.Runtime
{
    /// <summary>
    /// Unity扩展
    /// Extension methods on the engine's components.
    /// </summary>
    public static class UnityExtension
    {
        /// <summary>The RectTransform of the component's object (a UI node has one in place of its Transform).</summary>
        public static RectTransform RectTransform(this Component component)
        {
            return (RectTransform)component.transform;
        }
    }
}
