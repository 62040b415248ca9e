using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件库
    /// A store of events: those that may happen at random from age AgeRange.x to AgeRange.y, or, by Name, those of
    /// a place or a thing of life.
    /// </summary>
    public class Forest
    {
        public string Name;

        public Vector2Int AgeRange;

        public List<LifeTree> Trees = new List<LifeTree>();
    }
}
