using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeCarRace.Config;
using SecondLife.Helper;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 赛车表
    /// The racing career's table (Data/CarRaceDatabase.json): the team and its car, the points each standing begins
    /// at and the world's racers' points, the contracts, the race track, the car's research, the tracks, the calendar
    /// of races and the team's resources.
    /// </summary>
    public class CarRaceDatabase
    {
        /// <summary>The races of each tier held in a year.</summary>
        private const int YearMatchesPerLevel = 2;

        private const int YearResCount = 3;

        private const string YearMatchKey = "CarRaceYearMatch";

        public string FleetName;

        public string CarName;

        /// <summary>The work clothes of the racer for a woman and for a man.</summary>
        public AssetReferenceGameObject CareerCloth;

        public AssetReferenceGameObject CareerMaleCloth;

        /// <summary>The points at which the Mid, High and World standings begin.</summary>
        public List<int> ScoreLevels = new List<int>();

        /// <summary>The points of the world's ranked racers, the first first.</summary>
        public List<int> WorldRankIntegrals = new List<int>();

        public List<CarRaceContractConfig> ContractConfigs = new List<CarRaceContractConfig>();

        public RacingVenueConfig Venue;

        public CarBodyConfigure carBodyConfigure;

        public List<RaceMapConfig> MapConfigs = new List<RaceMapConfig>();

        public List<RacingMatchConfigure> MatchConfigs = new List<RacingMatchConfigure>();

        public List<RacingCompanyResourceTemplate> RacingResTemplates = new List<RacingCompanyResourceTemplate>();

        public EnumRacingScoreLevel GetScoreLevel(int integral)
        {
            return (EnumRacingScoreLevel)ScoreLevels.Count(start => integral >= start);
        }

        public int GetWorldRank(int integral)
        {
            return 1 + WorldRankIntegrals.Count(other => other > integral);
        }

        public CarRaceContractConfig GetContractConfig(EnumRacingScoreLevel level)
        {
            return ContractConfigs.Find(config => config.RacingScoreLevel == level);
        }

        public RacingMatchConfigure FindMatch(string guid)
        {
            return MatchConfigs.Find(match => match.GUID == guid);
        }

        public RaceMapConfig FindMap(string guid)
        {
            return MapConfigs.Find(map => map.GUID == guid);
        }

        /// <summary>
        /// The races held this year, two of each tier, the world's first: drawn the first time the year asks and kept
        /// with the year's behaviours.
        /// </summary>
        public List<RacingMatchConfigure> GetYearMatchData()
        {
            if (!(Life.CurrentLife.GetTriggerBehaviorUserData(YearMatchKey) is List<string> guids))
            {
                var random = App.Make<IFixedRandom>();
                guids = new List<string>();
                foreach (var level in MatchConfigs.Select(match => match.RacingMatchLevel).Distinct().OrderByDescending(level => level))
                {
                    var pool = MatchConfigs.FindAll(match => match.RacingMatchLevel == level);
                    for (int i = 0; i < YearMatchesPerLevel && pool.Count > 0; i++)
                    {
                        var match = pool.GetRandomElement(random);
                        pool.Remove(match);
                        guids.Add(match.GUID);
                    }
                }
                Life.CurrentLife.TriggerBehavior(YearMatchKey, guids, false);
            }
            return guids.Select(FindMatch).ToList();
        }

        /// <summary>Three of the team's resources, offered this year, none chosen yet.</summary>
        public YearCarRaceResData GetYearCarRaceResData()
        {
            var random = App.Make<IFixedRandom>();
            var pool = new List<RacingCompanyResourceTemplate>(RacingResTemplates);
            var data = new YearCarRaceResData { ChooseGuid = string.Empty };
            while (data.ResArranges.Count < YearResCount && pool.Count > 0)
            {
                var template = pool.GetRandomElement(random);
                pool.Remove(template);
                data.ResArranges.Add(new YearCarRaceResData.ResArrange
                {
                    Guid = template.GUID, Name = template.Name, Desc = template.Desc, FailDesc = template.FailDesc,
                    SuccessRate = template.SuccessRate,
                });
            }
            return data;
        }
    }
}
