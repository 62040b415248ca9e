// Stand-in for UnityEngine.SceneManagement.Scene: a loaded scene, which here is just a name over the one live scene graph.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        readonly string m_Name;
        readonly int m_Handle;

        internal Scene(string name, int handle)
        {
            m_Name = name;
            m_Handle = handle;
        }

        public string name => m_Name;

        public int handle => m_Handle;

        public bool IsValid() => m_Handle != 0;

        public static bool operator ==(Scene lhs, Scene rhs) => lhs.m_Handle == rhs.m_Handle;

        public static bool operator !=(Scene lhs, Scene rhs) => lhs.m_Handle != rhs.m_Handle;

        public bool Equals(Scene other) => m_Handle == other.m_Handle;

        public override bool Equals(object other) => other is Scene s && Equals(s);

        public override int GetHashCode() => m_Handle;
    }
}
