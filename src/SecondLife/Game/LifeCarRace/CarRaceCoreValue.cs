using System;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 车手核心数据
    /// A racer's career: where they stand with the team, the contract, the points (积分) and the standing and world
    /// rank they give, the car, and the races of the year and before.
    /// </summary>
    public class CarRaceCoreValue
    {
        public const int IntegralMax = 5000;

        /// <summary>The races a racer may sign up for in a year.</summary>
        public const int YearMatchMax = 2;

        public EnumCarRacerState RacerState;

        public string FleetName;

        public CarRaceContract Contract;

        public OnIntChanged Integral = new OnIntChanged(0, 0, IntegralMax);

        public RaceCarInfo RaceCarInfo;

        public CarRaceMatchData CarRaceMatchData = new CarRaceMatchData();

        private static CarRaceDatabase Database => DatabaseSet.GetDatabase<CarRaceDatabase>();

        public EnumRacingScoreLevel RacingScoreLevel => Database.GetScoreLevel(Integral.Value);

        /// <summary>The place among the world's racers by points (past the table: unranked).</summary>
        public int WorldRanK => Database.GetWorldRank(Integral.Value);

        public string GetWorldRankDes()
        {
            return WorldRanK <= Database.WorldRankIntegrals.Count ? string.Format("世界排名第{0}", WorldRanK) : "未进入世界排名";
        }

        /// <summary>The share of the races run that ended in the first three, in percent.</summary>
        public int TopThreeRates()
        {
            var history = CarRaceMatchData.CarRaceMatchHis;
            return history.Count == 0 ? 0 : history.Count(match => match.RankNum <= 3) * 100 / history.Count;
        }

        /// <summary>
        /// The team signs the player to the contract of their standing: its salary drawn from its range, its budget,
        /// the breach payment in years of salary; a first racer gets the team's car of the lowest class.
        /// </summary>
        internal void SignContract(LifePlayer player)
        {
            var database = Database;
            var config = database.GetContractConfig(RacingScoreLevel);
            int salary = config.Salary.RandomInRange(true);
            Contract = new CarRaceContract
            {
                ContractName = config.ContractName,
                TotalYears = config.Years,
                SurplusYears = config.Years,
                Salary = new OnIntChanged(salary, 0, Math.Max(salary, config.SalaryMax)),
                RaceBudget = new OnIntChanged(config.RaceBudget, 0, int.MaxValue),
                BaseBudget = config.RaceBudget,
                RescindPayment = salary * config.RescindYears,
            };
            RacerState = EnumCarRacerState.CarRacer;
            FleetName = database.FleetName;
            if (RaceCarInfo == null)
            {
                var quality = database.carBodyConfigure.racingCarQualities[0];
                RaceCarInfo = new RaceCarInfo { CarName = database.CarName, CarTypeName = quality.TypeName, carLevel = quality.racingCarLevel };
            }
            player.StarCore.BusinessCard = BusinessCard.Create(player, FleetName);
            Save(player, "SignContract");
        }

        /// <summary>The points change by value, within 0 and IntegralMax.</summary>
        internal void AddIntegral(int value)
        {
            Integral.Value += value;
        }

        /// <summary>A team resource's change to the career.</summary>
        internal void Influence(LifePlayer player, EnumRaceResult result, int value)
        {
            switch (result)
            {
                case EnumRaceResult.Integral:
                    AddIntegral(value);
                    break;
                case EnumRaceResult.Salary:
                    Contract.Salary.Value += value;
                    break;
                case EnumRaceResult.RaceBudget:
                    Contract.RaceBudget.Value += value;
                    break;
                case EnumRaceResult.CarDurability:
                    RaceCarInfo.CurDurableLifeValue.Value += value;
                    break;
            }
            Save(player, "Influence." + result);
        }

        /// <summary>
        /// The change of the car is made: an ability rises by value within its limit, or the limits of speed and
        /// durability rise (UpgradeCombinedAbility).
        /// </summary>
        internal void ChangePerformance(int value, EnumEventCarRaceCareer change)
        {
            var performance = RaceCarInfo.Performance;
            var ability = performance.Get(change);
            if (ability == null)
            {
                performance.RaiseBodyLimits(value);
            }
            else
            {
                ability.Value += value;
            }
        }

        /// <summary>
        /// The race of the year with this name, run in the player's city, ends at the place: it is finished and kept
        /// in the history, its points and money (prize, or fine) are given, and a race driven by the racer keeps its
        /// best times. What came of it.
        /// </summary>
        internal string EndRace(LifePlayer player, int rank, string matchName, RaceEndMsg msg)
        {
            var match = CarRaceMatchData.YearsMatch.Find(m => m.Name == matchName && m.MatchState == EnumCarRaceMatchState.Open);
            if (match == null)
            {
                return null;
            }
            match.MatchState = EnumCarRaceMatchState.Finish;
            match.RankNum = rank;
            CarRaceMatchData.CarRaceMatchHis.Add(new CarRaceMatch
            {
                Guid = match.Guid, Name = match.Name, CityName = match.CityName, RacingMatchLevel = match.RacingMatchLevel,
                MatchState = EnumCarRaceMatchState.Finish, RankNum = rank,
            });
            var result = Database.FindMatch(match.Guid).GetRankResult(rank);
            int integral = result?.GetValue(EnumRacingMatchResult.Victory) ?? 0;
            int money = result?.GetValue(EnumRacingMatchResult.Failure) ?? 0;
            AddIntegral(integral);
            if (!msg.AutoGame && !msg.IsGiveUp && msg.TotalTime != null)
            {
                CarRaceMatchData.KeepBest(CarRaceMatchData.RaceMatchTotalTime, match.Guid, (int)msg.TotalTime.Value.TotalMilliseconds);
                CarRaceMatchData.KeepBest(CarRaceMatchData.RaceMatchCircleTime, match.Guid, (int)msg.FastestCircleTime.Value.TotalMilliseconds);
            }
            string desc = string.Format(msg.IsGiveUp ? "你在{0}中赛车损坏退赛，排名第{1}，积分{2:+#;-#;+0}" : "你在{0}中获得第{1}名，积分{2:+#;-#;+0}", matchName, rank, integral);
            if (money != 0)
            {
                desc += string.Format(money > 0 ? "，获得奖金{0}元" : "，被罚款{0}元", Math.Abs(money).MoneyFormat());
                player.MoneyModifyEvent(money);
            }
            Save(player, "Race");
            return desc;
        }

        /// <summary>
        /// The turn of the year for a racer: the salary is paid, the team budget renewed, the year's races are done
        /// with, the research goes on a year (a finished one changes the car), and the contract runs a year short.
        /// True when the contract has run out.
        /// </summary>
        internal bool NextYear(LifePlayer player)
        {
            CarRaceMatchData.YearsMatch.Clear();
            if (RacerState != EnumCarRacerState.CarRacer)
            {
                return false;
            }
            player.Money.Value += Contract.Salary.Value;
            if (player.IsPlayerSelf)
            {
                Life.CurrentLife.RecordBill(SecondLife.API.EnumBillEntry.Salary, Contract.Salary.Value);
            }
            Contract.RaceBudget.Value = Contract.BaseBudget;
            foreach (var tip in RaceCarInfo.Performance.RaceCarTipResearchData.ToList())
            {
                if (--tip.years <= 0)
                {
                    ChangePerformance(tip.value, tip.eventCarRaceCareer);
                    RaceCarInfo.Performance.RaceCarTipResearchData.Remove(tip);
                    Life.CurrentLife.HistoryRecordAdd(string.Format("赛车的{0}研发完成了。", tip.name));
                }
            }
            Contract.SurplusYears--;
            Save(player, "Year");
            return Contract.SurplusYears <= 0;
        }

        internal void FillEvent(EventCarRace ev, LifePlayer player, string reason)
        {
            ev.FillData(reason, Integral.Value, Contract?.Salary.Value ?? 0, Contract?.RaceBudget.Value ?? 0,
                RaceCarInfo?.CurDurableLifeValue.Value ?? 0, player.Money.Value);
        }

        internal void Save(LifePlayer player, string reason)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventCarRace>(player.ID);
            FillEvent(ev, player, reason);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
