// Stand-in for UnityEngine.UI.Navigation: how keyboard/pad navigation moves between Selectables (stored only).
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }
}
