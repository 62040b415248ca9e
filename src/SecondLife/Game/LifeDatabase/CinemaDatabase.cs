using System.Collections.Generic;
using SecondLife.Game.LifeMarket;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 电影院表
    /// The cinema's films by the personalities that like them (Data/CinemaDatabase.json), and the snacks sold with a
    /// film.
    /// </summary>
    public class CinemaDatabase
    {
        public List<PersonalityMovieData> PersonalityMoviesDic = new List<PersonalityMovieData>();

        public List<DoubleHappiness> DoubleHappinesses = new List<DoubleHappiness>();
    }
}
