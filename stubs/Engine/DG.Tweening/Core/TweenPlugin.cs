// Stand-in for DOTween's value plugins: how a TweenerCore reads, blends and offsets one kind of value.
using System;

namespace DG.Tweening.Core
{
    internal sealed class TweenPlugin<T1, T2>
    {
        /// <summary>The start value, from the value the getter reads.</summary>
        public Func<T1, T2> Capture;

        /// <summary>The value at eased progress t (start at 0, exactly end at 1).</summary>
        public Func<T2, T2, float, T1> Evaluate;

        /// <summary>Optional: fixes the end value once the start is known (shortest rotation, path origin).</summary>
        public Func<T2, T2, T2> Prepare;

        // Arithmetic for Incremental loops; null where the value has none.
        public Func<T2, T2, T2> Add;
        public Func<T2, T2, T2> Subtract;
        public Func<T2, int, T2> Scale;
    }
}
