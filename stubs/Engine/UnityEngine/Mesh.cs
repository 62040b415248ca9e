// Stand-in for UnityEngine.Mesh: an empty named 3D mesh asset.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}
