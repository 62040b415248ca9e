using System.Collections.Generic;

namespace SecondLife.Game.LifeCarRace.Config
{
    /// <summary>
    /// 模块能力
    /// An ability of a module and its upgrades, one for each value it can be raised from.
    /// </summary>
    public class CarModuleConfigureTip
    {
        public string TipName;

        public RacingCarAbility racingCarAbility;

        public List<LevelUpProjectConfigure> levelUpProjectConfigures = new List<LevelUpProjectConfigure>();
    }
}
