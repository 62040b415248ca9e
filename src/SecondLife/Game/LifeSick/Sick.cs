using System.Collections.Generic;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeSick
{
    /// <summary>
    /// 疾病
    /// An illness of the sickness table: its kind (the hospital department that treats it), what a cure costs, the
    /// chance in percent that a cure works, the chance in percent that a player gets it in a year, and what getting it does.
    /// </summary>
    public class Sick
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public EnumSickType SickType;

        /// <summary>The least and most a treatment costs.</summary>
        public Vector2Int RangePrice;

        public int CureProbability;

        /// <summary>The chance in percent of getting it in a year (twice that for a player in poor health).</summary>
        public int YearProbability;

        /// <summary>What getting the illness does to the player.</summary>
        public List<LifeResult> Results = new List<LifeResult>();
    }
}
