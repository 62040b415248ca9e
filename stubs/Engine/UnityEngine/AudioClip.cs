// Stand-in for UnityEngine.AudioClip: an empty named sound asset.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
