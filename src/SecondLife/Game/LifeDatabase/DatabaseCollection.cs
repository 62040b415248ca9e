using System.Collections.Generic;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数据集合
    /// The rows of a table kept together, in the table's order (Values).
    /// </summary>
    public class DatabaseCollection<T>
    {
        public List<T> Values = new List<T>();
    }
}
