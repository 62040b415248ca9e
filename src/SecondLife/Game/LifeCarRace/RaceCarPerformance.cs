using System.Collections.Generic;
using SecondLife.Data;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车性能
    /// The car's abilities, each within its limit: speed and durability (limits raised by overall upgrades up to
    /// 8), the navigation's cost and duration and the spray's cooling and duration (up to 5); and the upgrades under
    /// research.
    /// </summary>
    public class RaceCarPerformance
    {
        /// <summary>The highest limit of speed and durability.</summary>
        public const int BodyLimitMax = 8;

        public OnIntChanged Speed = new OnIntChanged(1, 0, 3);

        public OnIntChanged Durability = new OnIntChanged(1, 0, 3);

        public OnIntChanged NavigationCost = new OnIntChanged(1, 0, 5);

        public OnIntChanged NavigationDuration = new OnIntChanged(1, 0, 5);

        public OnIntChanged SprayCool = new OnIntChanged(1, 0, 5);

        public OnIntChanged SprayDuration = new OnIntChanged(1, 0, 5);

        public List<RaceCarResearchTip> RaceCarTipResearchData = new List<RaceCarResearchTip>();

        /// <summary>The ability the change is for; null for the limits (UpgradeCombinedAbility).</summary>
        public OnIntChanged Get(EnumEventCarRaceCareer change)
        {
            switch (change)
            {
                case EnumEventCarRaceCareer.ChangeCarSpeed:
                    return Speed;
                case EnumEventCarRaceCareer.ChangeCarSpeedDur:
                    return Durability;
                case EnumEventCarRaceCareer.ChangeNavigationCost:
                    return NavigationCost;
                case EnumEventCarRaceCareer.ChangeNavigationUrray:
                    return NavigationDuration;
                case EnumEventCarRaceCareer.ChangeSprayValue:
                    return SprayCool;
                case EnumEventCarRaceCareer.ChangeSprayDur:
                    return SprayDuration;
                default:
                    return null;
            }
        }

        /// <summary>The limits of speed and durability rise by value, never past BodyLimitMax.</summary>
        public void RaiseBodyLimits(int value)
        {
            Speed.SetMax(System.Math.Min(BodyLimitMax, Speed.Max + value));
            Durability.SetMax(System.Math.Min(BodyLimitMax, Durability.Max + value));
        }
    }
}
