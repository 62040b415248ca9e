using System.Collections.Generic;
using System.Linq;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数据集合
    /// The rows of one table of a database; TypedValues gives the rows of one kind.
    /// </summary>
    public class DataCollection<T> : List<T>
    {
        /// <summary>The rows that are of type TValue, in table order.</summary>
        public List<TValue> TypedValues<TValue>() where TValue : T
        {
            return this.OfType<TValue>().ToList();
        }
    }
}
