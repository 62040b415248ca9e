namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 事件树
    /// An event of life: the node it starts from, the others answering it.
    /// </summary>
    public class LifeTree
    {
        public LifeEventNode Root;

        /// <summary>True when every node of the tree has its data, so the event can be played.</summary>
        public bool InitDataResult()
        {
            return Root != null && HasData(Root);
        }

        private static bool HasData(LifeEventNode node)
        {
            return node.Value != null && node.Children.TrueForAll(HasData);
        }
    }
}
