using System;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车比赛
    /// A race run lap by lap (the 3D race of the game, here driven by the cars' numbers): each lap takes the track's
    /// lap time, shorter for faster cars and for navigation and spray; the racer's car wears by each lap, less for a
    /// durable car, and an empty car is repaired in the pit (a repair more); a car past three repairs is given up.
    /// GameOver waits for the end of the race and tells how it ended.
    /// </summary>
    public class CarRace
    {
        /// <summary>The game seconds a lap takes to watch.</summary>
        private const float LapWaitSeconds = 1f;

        private const int MaxRepairs = 3;

        /// <summary>The seconds a stop in the pit costs.</summary>
        private const float PitSeconds = 20f;

        private readonly CarRaceData m_Data;

        public CarRace(CarRaceData data)
        {
            m_Data = data;
        }

        public async UniTask<RaceEndMsg> GameOver()
        {
            var random = App.Make<IFixedRandom>();
            var msg = new RaceEndMsg();
            var rivals = new double[m_Data._alDatas.Count];
            double hp = m_Data.Hp;
            double total = 0;
            double fastest = double.MaxValue;
            for (int lap = 0; lap < m_Data.CircleCount; lap++)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(LapWaitSeconds));
                double lapTime = LapTime(m_Data.Speed, m_Data.Navigation + m_Data.Spray, random);
                hp -= m_Data.HpMax * random.Range(0.08, 0.14) * (1.2 - 0.1 * m_Data.Durability);
                if (hp <= 0)
                {
                    if (++msg.RelifeTimes > MaxRepairs)
                    {
                        msg.IsGiveUp = true;
                        hp = 0;
                        break;
                    }
                    hp = m_Data.HpMax;
                    lapTime += PitSeconds;
                }
                total += lapTime;
                fastest = Math.Min(fastest, lapTime);
                for (int i = 0; i < rivals.Length; i++)
                {
                    var rival = m_Data._alDatas[i];
                    rivals[i] += LapTime(rival.AlSpeed, 0, random) + (random.Range(0, 100) < 16 - 2 * rival.AlDur ? PitSeconds : 0);
                }
            }
            msg.CurHp = (float)hp;
            if (msg.IsGiveUp)
            {
                msg.Rank = rivals.Length + 1;
                return msg;
            }
            msg.Rank = 1 + rivals.Count(time => time < total);
            msg.TotalTime = TimeSpan.FromSeconds(total);
            msg.FastestCircleTime = TimeSpan.FromSeconds(fastest);
            return msg;
        }

        private double LapTime(int speed, int extras, IFixedRandom random)
        {
            return m_Data.LapSeconds * (1.3 - 0.05 * speed - 0.01 * extras) * random.Range(0.97, 1.03);
        }
    }
}
