using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeMarket
{
    /// <summary>
    /// 电影
    /// A film of the cinema: its ticket price, the lines that tell of it ({0} is he or she) and its genre words
    /// (matched against a guest's liking).
    /// </summary>
    public class Movie
    {
        public string Name;

        public ItemPrice MoviePrice;

        public List<string> ContentList = new List<string>();

        public List<string> MovieTags = new List<string>();
    }
}
