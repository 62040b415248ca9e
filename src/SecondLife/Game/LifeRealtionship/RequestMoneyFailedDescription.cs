using UnityEngine;

namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 索钱失败描述
    /// The words of a relative who gives no money ({0} their appellation), for the self player's and the relative's
    /// ages (both ends included).
    /// </summary>
    public class RequestMoneyFailedDescription
    {
        public Vector2Int SelfAgeRange;

        public Vector2Int OtherAgeRange;

        public string Description;
    }
}
