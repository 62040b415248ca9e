// Stand-in for UnityEngine.Rendering.Volume: holds a post-processing profile and its settings; applies nothing.
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        VolumeProfile m_InternalProfile;

        public float priority { get; set; }
        /// <summary>
        /// This volume's own profile, made on first read. It starts as the game's global volume does:
        /// with a DepthOfField effect.
        /// </summary>
        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    m_InternalProfile.name = "Profile (Instance)";
                    m_InternalProfile.Add<DepthOfField>();
                }
                return m_InternalProfile;
            }
            set => m_InternalProfile = value;
        }
    }
}
