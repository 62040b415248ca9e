using System;
using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Implement
{
    /// <summary>
    /// 固定随机
    /// A SplitMix64 sequence: its whole state is one number, which the repository saves with the world and puts
    /// back on load, so a continued life draws the numbers it would have drawn.
    /// </summary>
    public class FixedRandom : IFixedRandom
    {
        private const double Unit53 = 1.0 / (1UL << 53);

        private const double Unit53Inclusive = 1.0 / ((1UL << 53) - 1);

        /// <summary>The state of the sequence: the next number follows from it alone.</summary>
        internal ulong State { get; set; }

        public FixedRandom()
        {
            State = (ulong)DateTime.Now.Ticks;
        }

        public double Value => (Next() >> 11) * Unit53;

        public int Range(int min, int max, bool includeMax = false)
        {
            long top = includeMax ? max : (long)max - 1;
            if (top <= min)
            {
                return min;
            }
            ulong span = (ulong)(top - min + 1);
            return (int)(min + (long)(Next() % span));
        }

        public float Range(float min, float max, bool includeMax = false)
        {
            var value = (float)Range((double)min, max, includeMax);
            // The rounding to float must not reach an excluded max.
            if (!includeMax && max > min && value >= max)
            {
                value = MathF.BitDecrement(max);
            }
            return value;
        }

        public double Range(double min, double max, bool includeMax = false)
        {
            double unit = includeMax ? (Next() >> 11) * Unit53Inclusive : Value;
            return min + (max - min) * unit;
        }

        /// <summary>Starts a new sequence from this seed.</summary>
        internal void Seed(ulong seed)
        {
            State = seed;
        }

        private ulong Next()
        {
            ulong z = State += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }
    }
}
