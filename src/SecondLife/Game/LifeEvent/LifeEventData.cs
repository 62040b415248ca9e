using System.Collections.Generic;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件数据
    /// What a node of an event tree tells and does: its title (the option's label for a node that answers another),
    /// its text, and the results it has on the self player.
    /// </summary>
    public class LifeEventData
    {
        public string Title;

        public string Text;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
