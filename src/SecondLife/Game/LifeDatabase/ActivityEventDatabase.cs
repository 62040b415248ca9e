using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 活动事件数据库
    /// The events that may happen when the player enters a place (table Data/ActivityEventDatabase.json).
    /// </summary>
    public class ActivityEventDatabase
    {
        public List<ActivityEvent> Events = new List<ActivityEvent>();

        /// <summary>An event of a place: it happens with Probability percent on entering, tells Text and applies Results.</summary>
        public class ActivityEvent
        {
            public EnumActivitiesType Activity;

            public int Probability;

            public string Title;

            public string Text;

            public string Option;

            public List<LifeResult> Results = new List<LifeResult>();
        }
    }
}
