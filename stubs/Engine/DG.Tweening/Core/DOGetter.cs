// Stand-in for DG.Tweening.Core.DOGetter: reads the value a tween changes.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
