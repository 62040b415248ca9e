using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数据表扩展
    /// Reading the rows of a table as the type the caller wants.
    /// </summary>
    public static class DatabaseExtension
    {
        /// <summary>The rows of the table that are a T, in the table's order.</summary>
        public static List<T> TypedValues<T>(this IEnumerable rows)
        {
            return rows.OfType<T>().ToList();
        }
    }
}
