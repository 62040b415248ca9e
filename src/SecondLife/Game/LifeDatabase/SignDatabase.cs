using System.Collections.Generic;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 签到数据库
    /// The seven days of the sign-in week and their rewards (table Data/SignDatabase.json).
    /// </summary>
    public class SignDatabase
    {
        public List<SignDayUnion> SignDayUnions = new List<SignDayUnion>();
    }
}
