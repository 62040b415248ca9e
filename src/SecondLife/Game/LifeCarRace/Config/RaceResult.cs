using UnityEngine;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛车影响
    /// A change to the racing career and its range (both ends included).
    /// </summary>
    public class RaceResult
    {
        public EnumRaceResult enumRaceResult;

        public Vector2Int values;
    }
}
