using SecondLife.API;
using SecondLife.Data;

namespace SecondLife.Helper
{
    /// <summary>
    /// 算法帮助
    /// The game's formulas that read a player's state.
    /// </summary>
    public static class AlgorithmHelper
    {
        /// <summary>
        /// The player's weight in kilograms: the usual weight of the age and gender (3.3 kg at birth, growing to
        /// 65 kg for a man and 52 kg for a woman at 18), from 85% of it at no health to 115% at full health.
        /// </summary>
        public static float CalPlayerWeight(LifePlayer player)
        {
            float adult = player.Gender == EnumGender.Male ? 65f : 52f;
            int age = player.Age.Value;
            float usual = age >= 18 ? adult : 3.3f + (adult - 3.3f) * age / 18f;
            return usual * (0.85f + 0.3f * player.Health.Value / 100f);
        }
    }
}
