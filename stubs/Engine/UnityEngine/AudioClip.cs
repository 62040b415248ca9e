// Stand-in for UnityEngine.AudioClip: an empty named sound asset with a length in seconds (0 unless set).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; a stand-in loader may set it, otherwise 0.</summary>
        public float length { get; set; }
    }
}
