using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 陌生人表
    /// What the strangers met in the life work as (Data/StrangerDatabase.json): each job with the range of its
    /// yearly salary.
    /// </summary>
    public class StrangerDatabase
    {
        public List<StrangerJob> Jobs = new List<StrangerJob>();

        /// <summary>一种陌生人的工作</summary>
        public class StrangerJob
        {
            public string Name;

            public Vector2Int Salary;
        }
    }
}
