using SecondLife.Data;

namespace SecondLife.Game.LifeYearData
{
    /// <summary>
    /// 年度数据实例
    /// The one T of the current year: kept as a behaviour of the life, so that it is saved with the life and made anew
    /// (Init) in the next year, when the year's behaviours are forgotten.
    /// </summary>
    public static class YearData<T> where T : class, IYearData, new()
    {
        private static string Key => "YearData." + typeof(T).Name;

        public static T Instance
        {
            get
            {
                if (Life.CurrentLife.GetTriggerBehaviorUserData(Key) is T data)
                {
                    return data;
                }
                data = new T();
                data.Init();
                Life.CurrentLife.TriggerBehavior(Key, data, false);
                return data;
            }
        }
    }
}
