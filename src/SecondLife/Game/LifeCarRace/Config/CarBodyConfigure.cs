using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛车研发配置
    /// The car's research: the three modules (body, navigation, spray) and their upgrades, the overall upgrades that
    /// raise the limits of speed and durability, and the car classes reached by speed plus durability.
    /// </summary>
    public class CarBodyConfigure
    {
        public List<CarModuleConfigure> carModuleConfigures = new List<CarModuleConfigure>();

        public List<LevelUpCarBobyConfigure> levelUpCarBobyConfigures = new List<LevelUpCarBobyConfigure>();

        public List<RacingCarQuality> racingCarQualities = new List<RacingCarQuality>();
    }
}
