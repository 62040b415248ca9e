// Stand-in for DG.Tweening.Tweener: a tween that changes one value from a start to an end value.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad)
        {
        }

        /// <summary>Writes the value for an eased progress; incrementLoops is the number of Incremental loops done.</summary>
        internal abstract void ApplyEased(float eased, int incrementLoops);

        internal override void Apply(int loop, float pos, bool callbacks)
        {
            ApplyEased(EaseProgress(loop, pos), loopType == LoopType.Incremental ? loop : 0);
        }
    }
}
