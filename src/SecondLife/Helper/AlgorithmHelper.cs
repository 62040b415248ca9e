using System;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.API;
using UnityEngine;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;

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

        /// <summary>The questions of a subject in the middle exam.</summary>
        private const int MiddleExamQuestions = 2;

        /// <summary>What a high exam paper is out of.</summary>
        private const int HighExamMaxScore = 150;

        /// <summary>
        /// A middle exam score out of maxScore: six tenths from the subject's school score (0 to 100), four tenths
        /// from the exam's questions answered right.
        /// </summary>
        public static int CalMiddleExamScore(int subjectValue, int rightCount, int maxScore)
        {
            double share = 0.6 * subjectValue / 100 + 0.4 * Math.Min(rightCount, MiddleExamQuestions) / MiddleExamQuestions;
            return (int)Math.Round(maxScore * share);
        }

        /// <summary>
        /// A high exam paper's score out of 150: six tenths from the subject's school score, four tenths from the
        /// paper's grade (0 to 100).
        /// </summary>
        public static int CalHighExamScore(int subjectValue, int paperGrade)
        {
            return (int)Math.Round(HighExamMaxScore * (0.6 * subjectValue / 100 + 0.4 * Math.Min(paperGrade, 100) / 100));
        }

        /// <summary>Whether the university gives the admission scholarship: the likelier the more the score is above its cut-off (sure at 100 above).</summary>
        public static bool RequestForBonus(int score, int universityScore)
        {
            return App.Make<IFixedRandom>().Value < (score - universityScore) / 100.0;
        }

        /// <summary>Whether the parents pay the tuition: as likely as the fonder parent's favorability (0 to 100) says.</summary>
        public static bool RequestForParent(int fatherFavorability, int motherFavorability)
        {
            return App.Make<IFixedRandom>().Value < Math.Max(fatherFavorability, motherFavorability) / 100.0;
        }

        /// <summary>
        /// The chance in percent that a stranger wants to get to know the player: 40, and the more so the better the
        /// player looks beside the stranger and the higher the player's EQ; each earlier try this year takes 5 off
        /// (5 to 95).
        /// </summary>
        public static float GetMakeFriendRate(LifePlayer player, StrangerData stranger, int tryTimes)
        {
            float rate = 40 + (player.Looks.Value - stranger.Looks.x) / 2f + (player.EQ.Value - 50) / 5f - tryTimes * 5;
            return Math.Clamp(rate, 5f, 95f);
        }

        /// <summary>
        /// How much a stranger of the gender met at this activity likes the player's kind, in percent: drawn from 20
        /// to 80, 10 more where people come to find a partner (the matchmaking corner, the park).
        /// </summary>
        public static int CalLikePercent(EnumGender gender, EnumActivitiesType activity)
        {
            int like = App.Make<IFixedRandom>().Range(20, 80, true);
            if (activity == EnumActivitiesType.CornerMatchmaking || activity == EnumActivitiesType.MatchmackingCorner || activity == EnumActivitiesType.Park)
            {
                like += 10;
            }
            return like;
        }

        /// <summary>
        /// The IQ or EQ a person under 18 shows: the value as grown by the age, from a third of it at birth to all of
        /// it at 18.
        /// </summary>
        public static int GetShowValueBefore18(int age, int value)
        {
            return value * (6 + Math.Clamp(age, 0, 18)) / 24;
        }
    }
}
