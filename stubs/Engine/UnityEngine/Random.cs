// Stand-in for UnityEngine.Random: a seeded xorshift128 generator (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        // A fixed start seed keeps runs reproducible.
        static State current = Seeded(0x2545F491);

        public static State state
        {
            get => current;
            set => current = value;
        }

        static State Seeded(int seed)
        {
            // Expand the seed with the 1812433253 linear recurrence (as Mersenne Twister init does).
            var s = new State();
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            if ((s.s0 | s.s1 | s.s2 | s.s3) == 0) s.s3 = 1;
            return s;
        }

        static uint NextUInt()
        {
            uint t = current.s0 ^ (current.s0 << 11);
            current.s0 = current.s1;
            current.s1 = current.s2;
            current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
            return current.s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (NextUInt() & 0x7FFFFF) / (float)0x7FFFFF;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return minInclusive + (int)(NextUInt() % (uint)(maxExclusive - minInclusive));
            // As Unity: with max < min the result lies in (max, min].
            return minInclusive - (int)(NextUInt() % (uint)(minInclusive - maxExclusive));
        }
    }
}
