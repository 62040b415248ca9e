// Stand-in for DG.Tweening.TweenCallback: the callbacks a tween runs (OnComplete, OnKill ...).
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
