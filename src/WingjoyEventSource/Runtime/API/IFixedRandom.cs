namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 固定随机
    /// The game's random numbers: one seeded sequence per world, saved with it, so that a continued life draws on
    /// where it was saved.
    /// </summary>
    public interface IFixedRandom
    {
        /// <summary>A number in [0, 1).</summary>
        double Value { get; }

        /// <summary>An integer from min to max, max excluded unless includeMax (an empty range gives min).</summary>
        int Range(int min, int max, bool includeMax = false);

        /// <summary>A number from min to max (max reached only when includeMax).</summary>
        float Range(float min, float max, bool includeMax = false);

        /// <summary>A number from min to max (max reached only when includeMax).</summary>
        double Range(double min, double max, bool includeMax = false);
    }
}
