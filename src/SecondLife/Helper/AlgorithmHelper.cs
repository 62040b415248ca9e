using CatLib;
using CatLib.EventDispatcher;
using SecondLife.API;
using UnityEngine;
using SecondLife.Data;

namespace SecondLife.Helper
{
    /// <summary>
    /// 算法帮助
    /// The game's formulas that read a player's state.
    /// </summary>
    public static class AlgorithmHelper
    {
        /// <summary>Raised on the event dispatcher with the diamonds a player is owed (an int); the main screen grants them.</summary>
        public const string RewardStr = "AlgorithmHelper.RewardStr";

        /// <summary>
        /// The thank-you diamonds for rating the game, and the key that keeps where the rating stands: 1 once the
        /// player went to the store's page to rate (CustomHelper.Jump2TapTap), 2 once thanked.
        /// </summary>
        private const int RegretReward = 200;

        public const string RegretKey = "TapTapRate";

        /// <summary>Back from rating the game in the store, the player is owed the thank-you diamonds once: raises RewardStr with them.</summary>
        public static void CheckRegret()
        {
            if (PlayerPrefs.GetInt(RegretKey, 0) != 1)
            {
                return;
            }
            PlayerPrefs.SetInt(RegretKey, 2);
            App.Make<IEventDispatcher>().Raise(RewardStr, RegretReward);
        }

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
