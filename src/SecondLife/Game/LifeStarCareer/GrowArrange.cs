using SecondLife.Data;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 公司培养
    /// A course the star's company arranges: taking part raises one of the star's performing abilities by
    /// MinGain to MaxGain; the text tells of it.
    /// </summary>
    public class GrowArrange
    {
        public const int MinGain = 3;

        public const int MaxGain = 8;

        public string Content;

        public static GrowArrange Draw(LifePlayer player)
        {
            return new GrowArrange { Content = string.Format(CoreMain.Loc.GS("[StarCompany.GrowContent]"), player.StarCore.Contract.CompanyName) };
        }

        /// <summary>The star takes the course: an ability rises, the history keeps it and the offer is done with.</summary>
        public void Participate(LifePlayer player)
        {
            player.StarCore.RaiseAbility(player, MinGain, MaxGain, out string name, out int value);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[StarCompany.GrowHistory]"), name, value));
            Life.CurrentLife.ClearTirggerBehavior(Definition.ConstantVariable.Constant.LocStr.BigCompanyGrowArrange);
        }
    }
}
