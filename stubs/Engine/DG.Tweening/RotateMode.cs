// Stand-in for DG.Tweening.RotateMode: how a rotation tween reaches its end angles.
namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }
}
