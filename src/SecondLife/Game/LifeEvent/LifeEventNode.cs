using System.Collections.Generic;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件节点
    /// A node of an event tree: its data and the nodes that answer it, one option each.
    /// </summary>
    public class LifeEventNode
    {
        public LifeEventData Value;

        public List<LifeEventNode> Children = new List<LifeEventNode>();
    }
}
