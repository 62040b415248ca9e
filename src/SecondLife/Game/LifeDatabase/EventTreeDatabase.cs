using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 事件树表
    /// The events of life (Data/EventTreeDatabase.json): the stores of those that happen at random at some ages, and
    /// those of places and things of life.
    /// </summary>
    public class EventTreeDatabase
    {
        public List<Forest> RandomForests = new List<Forest>();

        public List<Forest> Forests = new List<Forest>();
    }
}
