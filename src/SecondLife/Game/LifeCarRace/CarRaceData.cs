using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 比赛配置
    /// What a race is run with: its name, tier, laps and the lap time of its track, the racer's car (speed,
    /// durability, navigation and spray levels, durability left) and the six rivals, drawn by the tier.
    /// </summary>
    public class CarRaceData
    {
        public const int RivalCount = 6;

        public string Guid;

        public string Name;

        public int CircleCount;

        public EnumRacingMatchLevel RacingMatchLevel;

        public float LapSeconds;

        public int Speed;

        public int Durability;

        public int Navigation;

        public int Spray;

        public float Hp;

        public float HpMax;

        public List<RacerAlData> _alDatas = new List<RacerAlData>();

        /// <summary>The race the self player signed up for, run in the self player's car.</summary>
        public CarRaceData(CarRaceMatch match)
        {
            var database = DatabaseSet.GetDatabase<CarRaceDatabase>();
            var config = database.FindMatch(match.Guid);
            var car = LifePlayer.SelfPlayer.carRaceCore.RaceCarInfo;
            var performance = car.Performance;
            Guid = match.Guid;
            Name = match.Name;
            CircleCount = config.CircleCount;
            RacingMatchLevel = config.RacingMatchLevel;
            LapSeconds = database.FindMap(config.RaceMaps[0]).LapSeconds;
            Speed = performance.Speed.Value;
            Durability = performance.Durability.Value;
            Navigation = performance.NavigationCost.Value + performance.NavigationDuration.Value;
            Spray = performance.SprayCool.Value + performance.SprayDuration.Value;
            Hp = car.CurDurableLifeValue.Value;
            HpMax = car.CurDurableLifeValue.Max;
            DrawRivals();
        }

        /// <summary>A race of the given name and laps on the track, in a car of the given speed and durability, new.</summary>
        internal CarRaceData(string name, int circleCount, float lapSeconds, int speed, int durability)
        {
            Name = name;
            CircleCount = circleCount;
            RacingMatchLevel = EnumRacingMatchLevel.Di;
            LapSeconds = lapSeconds;
            Speed = speed;
            Durability = durability;
            Hp = HpMax = RaceCarInfo.HpMax;
            DrawRivals();
        }

        /// <summary>Six rivals with cars of 1 to 3 in speed and durability, 2 more for each tier above the lowest.</summary>
        private void DrawRivals()
        {
            var random = App.Make<IFixedRandom>();
            var names = DatabaseSet.GetDatabase<NameDatabase>();
            int tier = 2 * (int)RacingMatchLevel;
            for (int i = 0; i < RivalCount; i++)
            {
                _alDatas.Add(new RacerAlData
                {
                    PlayerName = names.GetRandomLastName() + names.GetRandomMaleName(),
                    AlSpeed = random.Range(1, 3, true) + tier,
                    AlDur = random.Range(1, 3, true) + tier,
                });
            }
        }
    }
}
