// Stand-in for DG.Tweening.EaseFunction: the shape of a custom ease curve.
namespace DG.Tweening
{
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
}
