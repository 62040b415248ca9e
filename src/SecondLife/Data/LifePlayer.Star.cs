using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色：明星事业
    /// The player's star career and what the places of its schedule board do: a raise or guidance at the company,
    /// professional guidance, the company's night party, the practice room and the company's requirement.
    /// </summary>
    public partial class LifePlayer
    {
        /// <summary>The variety-show ability (综艺), trained in the star career.</summary>
        [JsonProperty]
        public IntField VarietyAbility { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public StarCoreValue StarCore { get; private set; } = new StarCoreValue();

        /// <summary>True for a star on their own or under contract.</summary>
        public bool IsStar()
        {
            return StarCore.StarState == EnumStarState.Freelancer || StarCore.StarState == EnumStarState.Employee;
        }

        /// <summary>
        /// The contract levels an entertainment company may offer the player: a trainee's to anyone under 30, a normal
        /// artist's from 50 heat or a trained ability over 40, a key artist's from 400 heat, a first-line artist's from
        /// 1600 heat.
        /// </summary>
        public List<EnumContractLv> SupplyContract()
        {
            var levels = new List<EnumContractLv>();
            int heat = StarCore.Heat.Value;
            if (Age.Value < 30)
            {
                levels.Add(EnumContractLv.Trainee);
            }
            if (heat >= 50 || StarCore.GetAllAbilityDescs().Any(ability => int.Parse(ability.Split('：')[1]) > 40))
            {
                levels.Add(EnumContractLv.Normal);
            }
            if (heat >= 400)
            {
                levels.Add(EnumContractLv.Key);
            }
            if (heat >= 1600)
            {
                levels.Add(EnumContractLv.First);
            }
            return levels;
        }

        /// <summary>The contract level's name (练习生合约 …).</summary>
        public string GetContractLvDesc(EnumContractLv contractLv)
        {
            return CoreMain.Loc.GS("[EnumContractLv." + contractLv + "]");
        }

        /// <summary>The player signs the contract of the level with the company: a star under contract, with its salary and a first requirement.</summary>
        public static void SignContract(LifePlayer player, StarFindCompanyInfo company, EnumContractLv contractLv)
        {
            player.StarCore.StarState = EnumStarState.Employee;
            player.StarCore.Contract = new StarContract
            {
                CompanyName = company.Name,
                ContractLv = contractLv,
                Salary = company.GetSalary(contractLv),
                CompanyReq = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawCompanyReq(),
            };
            player.StarCore.Save(player, "SignContract");
            Life.CurrentLife.HistoryRecordAdd(string.Format("你与{0}签订了{1}。", company.Name, player.GetContractLvDesc(contractLv)));
        }

        /// <summary>
        /// A star under contract asks the company for a raise: granted with a chance of 20% and 10% more a heat level,
        /// by 5% to 20% of the salary (raisePercent 0 when refused).
        /// </summary>
        public static (bool satisfyRaise, int raisePercent) TryRaiseStarSalary(LifePlayer player)
        {
            var contract = player.StarCore.Contract;
            if (contract == null || !CustomHelper.SatisfyProbility(20 + 10 * (int)player.StarCore.StarHeatLv))
            {
                return (false, 0);
            }
            int percent = App.Make<IFixedRandom>().Range(5, 20, true);
            contract.Salary += contract.Salary * percent / 100;
            player.StarCore.Save(player, "TryRaiseStarSalary");
            return (true, percent);
        }

        /// <summary>The company's guidance raises an ability by 2 to 5; what came of it.</summary>
        public static string CompanyGetGuide(LifePlayer player)
        {
            player.StarCore.RaiseAbility(player, 2, 5, out string name, out int value);
            return string.Format("公司为你安排了{0}方面的指导，你的{0}提升了{1}点", name, value);
        }

        /// <summary>Professional guidance raises an ability by 3 to 6 (strengthDes: which); what came of it.</summary>
        public static string StarProGuide(LifePlayer player, out string strengthDes)
        {
            player.StarCore.RaiseAbility(player, 3, 6, out strengthDes, out int value);
            return string.Format("专业指导让你的{0}提升了{1}点", strengthDes, value);
        }

        /// <summary>The company's night party: the mood rises and the star is seen, 5 to 15 heat; what came of it.</summary>
        public static string GoCompanyNightParty(LifePlayer player)
        {
            LifeEventHelper.ModifyPropertyValueEvent(player, nameof(Mood), 2, 5);
            int heat = App.Make<IFixedRandom>().Range(5, 15, true);
            player.StarCore.AddHeat(player, heat, "GoCompanyNightParty");
            return string.Format("你参加了公司的晚会，结识了不少圈内人，热度提升了{0}", heat);
        }

        /// <summary>The practice room raises an ability by 1 to 3 at a little health; what came of it.</summary>
        public static string StarPractice(LifePlayer player)
        {
            LifeEventHelper.ModifyPropertyValueEvent(player, nameof(Health), -2, 0);
            player.StarCore.RaiseAbility(player, 1, 3, out string name, out int value);
            return string.Format("你在练习室苦练{0}，{0}提升了{1}点", name, value);
        }

        /// <summary>The company's requirement is met: the heat it brings is added and the requirement is done.</summary>
        public static void StarFinishCompanyReq(LifePlayer player)
        {
            var contract = player.StarCore.Contract;
            var req = contract.CompanyReq;
            contract.CompanyReq = null;
            player.StarCore.AddHeat(player, req.RewardHeat, "StarFinishCompanyReq");
            Life.CurrentLife.HistoryRecordAdd(string.Format("你完成了{0}的要求：{1}", contract.CompanyName, req.ReqDesc));
        }

        /// <summary>The turn of the year for a star: the orders of the year are done with and a contract pays its salary.</summary>
        internal void StarNextYear()
        {
            StarCore.NextYear();
            if (StarCore.Contract != null)
            {
                Money.Value += StarCore.Contract.Salary;
                StarCore.Save(this, "Salary");
            }
        }
    }
}
