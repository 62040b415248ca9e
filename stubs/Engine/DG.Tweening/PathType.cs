// Stand-in for DG.Tweening.PathType: how a path joins its waypoints.
namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom,
        CubicBezier
    }
}
