// Stand-in for UnityEngine.SpriteMaskInteraction: how a sprite renderer reacts to sprite masks.
namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2,
    }
}
