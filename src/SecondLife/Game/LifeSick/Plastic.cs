using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine;

namespace SecondLife.Game.LifeSick
{
    /// <summary>
    /// 整容项目
    /// A plastic surgery of the hospital: what it costs, its chance of success in percent, whether it may be done
    /// again, and what success and failure do to the player.
    /// </summary>
    public class Plastic
    {
        public string Name;

        public Vector2Int RangePrice;

        public int SuccessProbability;

        public bool IsRepeat;

        public List<LifeResult> SuccessResults = new List<LifeResult>();

        public List<LifeResult> FailResults = new List<LifeResult>();
    }
}
