using System.Collections.Generic;

namespace SecondLife.Game.LifeMarket
{
    /// <summary>
    /// 性格电影
    /// The films that people of these personalities like.
    /// </summary>
    public class PersonalityMovieData
    {
        public List<string> Personality = new List<string>();

        public List<Movie> Movies = new List<Movie>();
    }
}
