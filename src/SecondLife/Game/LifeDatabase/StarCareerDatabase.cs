using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeStarCareer;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 明星事业表
    /// The star career's table (Data/StarCareerDatabase.json): the chances and dangers of the schedule board and the
    /// orders it offers, the entertainment companies and the requirements they set.
    /// </summary>
    public class StarCareerDatabase
    {
        public List<DangerChance> Chances = new List<DangerChance>();

        public List<StarOrder> Orders = new List<StarOrder>();

        public List<StarFindCompanyInfo> Companys = new List<StarFindCompanyInfo>();

        /// <summary>The requirements a company may set its artist.</summary>
        public List<CompanyReq> CompanyReqs = new List<CompanyReq>();

        /// <summary>The logo of the entertainment industry, shown for a company without its own.</summary>
        public AssetReferenceSprite Icon;

        /// <summary>The work clothes of the star for a woman and for a man.</summary>
        public AssetReferenceGameObject CareerCloth;

        public AssetReferenceGameObject CareerMaleCloth;

        /// <summary>One or two entertainment companies recruiting this year.</summary>
        public List<StarFindCompanyInfo> DrawCompanys(LifePlayer player)
        {
            return Draw(new List<StarFindCompanyInfo>(Companys), App.Make<IFixedRandom>().Range(1, 2, true));
        }

        /// <summary>The resources a company or a freelancer's team may offer in a year.</summary>
        public List<YearCompanyResData.ResArrange> ResArranges = new List<YearCompanyResData.ResArrange>();

        /// <summary>Three resources of the year, none chosen yet.</summary>
        public YearCompanyResData DrawResArrange(LifePlayer player)
        {
            return new YearCompanyResData { ChooseGuid = string.Empty, ResArranges = Draw(new List<YearCompanyResData.ResArrange>(ResArranges), 3) };
        }

        /// <summary>A requirement for a new contract, at random (a copy, so that it can be marked).</summary>
        public CompanyReq DrawCompanyReq()
        {
            var req = Draw(new List<CompanyReq>(CompanyReqs), 1)[0];
            return new CompanyReq
            {
                GroupName = req.GroupName, ReqDesc = req.ReqDesc, SchedulePlace = req.SchedulePlace, LimitYears = req.LimitYears,
                Fine = req.Fine, RewardHeat = req.RewardHeat,
            };
        }

        /// <summary>A danger (isDanger) or a chance, at random.</summary>
        public DangerChance DrawDangerChance(bool isDanger)
        {
            return Draw(Chances.FindAll(chance => chance.IsDanger == isDanger), 1)[0];
        }

        /// <summary>Up to count work orders of the kind that the star's heat is enough for.</summary>
        public List<StarOrder> DrawJobOrder(LifePlayer player, EnumJobOrder jobOrder, int count)
        {
            return Draw(Orders.FindAll(order => !order.IsCommercial && !order.IsTelevision && order.JobOrder == jobOrder
                && order.MinHeat <= player.StarCore.Heat.Value), count);
        }

        /// <summary>Up to count commercial orders of the kind that the star's heat is enough for.</summary>
        public List<StarOrder> DrawCommercialOrder(LifePlayer player, EnumCommercialOrder commercialOrder, int count)
        {
            return Draw(Orders.FindAll(order => order.IsCommercial && order.CommercialOrder == commercialOrder
                && order.MinHeat <= player.StarCore.Heat.Value), count);
        }

        /// <summary>Two or three television orders that the star's heat is enough for.</summary>
        public List<StarOrder> DrawTelevisionConfirmJobOrders(LifePlayer player)
        {
            int count = App.Make<IFixedRandom>().Range(2, 3, true);
            return Draw(Orders.FindAll(order => order.IsTelevision && order.MinHeat <= player.StarCore.Heat.Value), count);
        }

        private static List<T> Draw<T>(List<T> pool, int count)
        {
            var random = App.Make<IFixedRandom>();
            var drawn = new List<T>();
            while (drawn.Count < count && pool.Count > 0)
            {
                var item = pool[random.Range(0, pool.Count)];
                pool.Remove(item);
                drawn.Add(item);
            }
            return drawn;
        }
    }
}
