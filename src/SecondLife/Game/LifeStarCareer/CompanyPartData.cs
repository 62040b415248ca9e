using CatLib;
using SecondLife.Data;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 公司周年晚会
    /// The company's anniversary party: going dressed up costs Money (in ten thousands) and brings DressUpHeat,
    /// going plainly brings PlainHeat; the text tells of it.
    /// </summary>
    public class CompanyPartData
    {
        public const int DressUpHeat = 20;

        public const int PlainHeat = 5;

        public string Content;

        public int Money;

        public static CompanyPartData Draw(LifePlayer player)
        {
            return new CompanyPartData
            {
                Money = App.Make<IFixedRandom>().Range(1, 5, true),
                Content = string.Format(CoreMain.Loc.GS("[StarCompany.PartyContent]"), player.StarCore.Contract.CompanyName),
            };
        }

        /// <summary>
        /// The star goes to the party, dressed up when asked and the cash is enough (paid), else plainly: the heat
        /// rises, the history keeps it and the invitation is done with.
        /// </summary>
        public void GoParty(LifePlayer player, bool dressUp = false)
        {
            long cost = Money * 10000L;
            dressUp &= player.Money.Value >= cost;
            if (dressUp)
            {
                player.MoneyModifyEvent(-cost);
            }
            player.StarCore.AddHeat(player, dressUp ? DressUpHeat : PlainHeat, Definition.ConstantVariable.Constant.LocStr.BigCompanyParty);
            Life.CurrentLife.HistoryRecordAdd(CoreMain.Loc.GS(dressUp ? "[StarCompany.PartyDressUp]" : "[StarCompany.PartyPlain]"));
            Life.CurrentLife.ClearTirggerBehavior(Definition.ConstantVariable.Constant.LocStr.BigCompanyParty);
        }
    }
}
