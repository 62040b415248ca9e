using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 车架升级
    /// An overall upgrade of the car: for a car whose speed plus durability reach NeedTotal, it raises the limits of
    /// both by its first limit's value, at once or after NeedTime years.
    /// </summary>
    public class LevelUpCarBobyConfigure
    {
        public string Name;

        public int Cost;

        public int NeedTime;

        public int NeedTotal;

        public List<CarAbilityLimitConfigure> carAbilityLimitConfigures = new List<CarAbilityLimitConfigure>();
    }
}
