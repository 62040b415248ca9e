using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 明星核心数据
    /// A star's career: where they stand, the contract, the heat (热度) and its level, the star weight (咖力) that
    /// face cards cost, the face card of the year and the piece on the schedule board, the business card, the
    /// representative work, and the orders taken this year (one of each kind).
    /// </summary>
    public class StarCoreValue
    {
        /// <summary>The player's performing abilities that the star career trains: the attribute and its name.</summary>
        private static readonly (string Field, string Name)[] s_Abilities =
        {
            ("SingAbility", "唱歌"), ("DanceAbility", "舞蹈"), ("ActAbility", "表演"), ("VarietyAbility", "综艺"),
        };

        /// <summary>The heat at which each level after Unknown begins.</summary>
        private static readonly int[] s_HeatLevels = { 10, 50, 100, 200, 400, 800, 1600 };

        /// <summary>The grade of an ability by each quarter of 100.</summary>
        private static readonly string[] s_AbilityGrades = { "入门", "熟练", "出色", "大师" };

        public EnumStarState StarState;

        public StarCareer Contract;

        public IntField Heat = new IntField(0, 0, int.MaxValue);

        public IntField StarWeight = new IntField(0, 0, 100);

        public List<StarOrder> Orders = new List<StarOrder>();

        public BusinessCard BusinessCard;

        /// <summary>The face card played this year; null for none.</summary>
        public StarWeightFace WeightFace;

        /// <summary>The cell of the schedule board the star's piece stands on.</summary>
        public int PieceIndex;

        /// <summary>The representative work, the heat it brought, and how well it is remembered (0 to 100).</summary>
        public string MasterWork;

        public int MasterWorkHeat;

        public int MasterWorkMemory;

        public EnumStarHeat StarHeatLv
        {
            get
            {
                int level = 0;
                while (level < s_HeatLevels.Length && Heat.Value >= s_HeatLevels[level])
                {
                    level++;
                }
                return (EnumStarHeat)level;
            }
        }

        public bool CheckHadOrder(EnumJobOrder jobOrder)
        {
            return Orders.Any(order => !order.IsCommercial && !order.IsTelevision && order.JobOrder == jobOrder);
        }

        public bool CheckHadOrder(EnumCommercialOrder commercialOrder)
        {
            return Orders.Any(order => order.IsCommercial && order.CommercialOrder == commercialOrder);
        }

        /// <summary>Each of the self player's performing abilities: its name and value (唱歌：35), then its grade.</summary>
        public List<List<string>> GetAllAbilityDescs()
        {
            return Abilities(LifePlayer.SelfPlayer).Select(ability => new List<string>
            {
                ability.Name + "：" + ability.Field.Value, s_AbilityGrades[Math.Min(ability.Field.Value / 25, s_AbilityGrades.Length - 1)],
            }).ToList();
        }

        /// <summary>The player's best performing ability.</summary>
        public int GetBestAbility(LifePlayer player)
        {
            return Abilities(player).Select(ability => ability.Field.Value).DefaultIfEmpty(0).Max();
        }

        /// <summary>The yearly salary of the contract; none for a freelancer.</summary>
        public long Salary => Contract?.Salary ?? 0;

        /// <summary>The name of the heat level (当红艺人 …).</summary>
        public string GetHeatLvDesc()
        {
            return CoreMain.Loc.GS("[EnumStarHeat." + StarHeatLv + "]");
        }

        /// <summary>The representative work: the order that brought the most heat; none yet for a new star.</summary>
        public string GetCurMasterWorkDesc()
        {
            return string.IsNullOrEmpty(MasterWork) ? "暂无" : MasterWork;
        }

        /// <summary>How well the public remembers the representative work, fading a year at a time.</summary>
        public string GetMaterWorkMemoryDesc()
        {
            return MasterWorkMemory >= 70 ? "深刻" : MasterWorkMemory >= 30 ? "一般" : "模糊";
        }

        /// <summary>What leaving the company costs: a year's salary of a contract above a trainee's, none otherwise.</summary>
        public long CalTerminationFund()
        {
            return Contract != null && Contract.ContractLv > EnumContractLv.Trainee ? Contract.Salary : 0;
        }

        /// <summary>The star weight a face card costs.</summary>
        public static int FaceEffectCost(EnumFaceEffect faceEffect)
        {
            switch (faceEffect)
            {
                case EnumFaceEffect.AutoToCompanyReq:
                    return 30;
                case EnumFaceEffect.RailCar:
                case EnumFaceEffect.Foot:
                    return 20;
                case EnumFaceEffect.Car:
                    return 50;
                case EnumFaceEffect.Van:
                    return 70;
                case EnumFaceEffect.Custom:
                    return 100;
                default:
                    return 0;
            }
        }

        /// <summary>The heat changes by value, saved.</summary>
        internal void AddHeat(LifePlayer player, int value, string reason)
        {
            Heat.Value += value;
            Save(player, reason);
            string.Format(Constant.UIMsg.StarHeatChangeFormat, player.ID).LifeEventDispatcherRaiseEvent();
        }

        /// <summary>The star takes the order: paid at once, the heat it brings added, the representative work if it brings the most; saved.</summary>
        public void TakeOrder(LifePlayer player, StarOrder order)
        {
            Orders.Add(order);
            if (order.Heat >= MasterWorkHeat)
            {
                MasterWork = order.Name;
                MasterWorkHeat = order.Heat;
                MasterWorkMemory = 100;
            }
            player.Money.Value += order.Pay;
            Heat.Value += order.Heat;
            Save(player, order.Name);
            string.Format(Constant.UIMsg.StarHeatChangeFormat, player.ID).LifeEventDispatcherRaiseEvent();
            Constant.UIMsg.MasterWorkChange.LifeEventDispatcherRaiseEvent();
        }

        /// <summary>A random performing ability of the player rises by min to max (name: which one), saved.</summary>
        internal void RaiseAbility(LifePlayer player, int min, int max, out string name, out int value)
        {
            var random = App.Make<IFixedRandom>();
            var abilities = Abilities(player);
            var ability = abilities[random.Range(0, abilities.Count)];
            name = ability.Name;
            value = random.Range(min, max, true);
            LifeEventHelper.ModifyPropertyValueEvent(player, ability.FieldName, value, value);
        }

        private static List<(IntField Field, string FieldName, string Name)> Abilities(LifePlayer player)
        {
            return s_Abilities.Select(ability => (player.GetIntField(ability.Field), ability.Field, ability.Name))
                .Where(ability => ability.Item1 != null).ToList();
        }

        /// <summary>
        /// The turn of the year: the orders and the face card of the year are done with, the representative work fades,
        /// the star weight grows with the heat level, and a company requirement runs a year short (at its end the fine
        /// is paid and a new requirement set).
        /// </summary>
        internal void NextYear(LifePlayer player)
        {
            Orders.Clear();
            WeightFace = null;
            MasterWorkMemory = Math.Max(0, MasterWorkMemory - 20);
            if (StarState == EnumStarState.None)
            {
                return;
            }
            StarWeight.Value += 10 + 10 * (int)StarHeatLv;
            var req = Contract?.CompanyReq;
            if (req != null && --req.LimitYears <= 0)
            {
                player.MoneyModifyEvent(-req.Fine);
                Life.CurrentLife.HistoryRecordAdd(string.Format("你没有完成{0}的要求，被罚款{1}元。", Contract.CompanyName, req.Fine));
                Contract.CompanyReq = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawCompanyReq();
            }
        }

        internal void Save(LifePlayer player, string reason)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventStarCareer>(player.ID);
            ev.FillData(reason, Heat.Value, StarWeight.Value, player.Money.Value, Contract?.Salary ?? 0);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
