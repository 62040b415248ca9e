namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件处理
    /// Plays the events of life node by node.
    /// </summary>
    public interface ILifeEventHander
    {
        /// <summary>The node, reached from parent (null for the start), happens: its results apply, and its answers are offered.</summary>
        void ProgressEvent(LifeEventNode parent, LifeEventNode node);
    }
}
