using System.Collections.Generic;

namespace SecondLife.Game.LifeItem.Books
{
    /// <summary>
    /// 咖啡吧书籍
    /// A book read in the coffee bar: the personalities of those who like it, and the lines that tell of a stranger
    /// reading it ({0} is he or she).
    /// </summary>
    public class CoffeeBarBook
    {
        public string Name;

        public List<string> Personalities = new List<string>();

        public List<string> ContentList = new List<string>();
    }
}
