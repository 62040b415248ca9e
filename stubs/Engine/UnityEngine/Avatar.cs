// Stand-in for UnityEngine.Avatar: an empty named rig description that animators share.
namespace UnityEngine
{
    public class Avatar : Object
    {
    }
}
