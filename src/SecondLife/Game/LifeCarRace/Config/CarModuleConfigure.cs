using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 赛车模块
    /// A module of the car (车身, 导航, 喷气): its names and the abilities researched in it.
    /// </summary>
    public class CarModuleConfigure
    {
        public string ComName;

        public string InfoName;

        public List<CarModuleConfigureTip> CarModuleConfigureTips = new List<CarModuleConfigureTip>();
    }
}
