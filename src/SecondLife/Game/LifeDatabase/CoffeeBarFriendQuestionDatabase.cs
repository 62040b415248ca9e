using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Game.LifeItem.Books;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 咖啡吧交友问题表
    /// The books strangers read in the coffee bar (Data/CoffeeBarFriendQuestionDatabase.json): guessing the book a
    /// stranger of a personality would like is the coffee bar's way to make friends.
    /// </summary>
    public class CoffeeBarFriendQuestionDatabase
    {
        public List<CoffeeBarBook> Books = new List<CoffeeBarBook>();

        private static IFixedRandom Random => App.Make<IFixedRandom>();

        /// <summary>A book liked by the personality, none of those named in exceptNames (any such book when none is liked).</summary>
        public CoffeeBarBook GetRandomBook(string personality, List<string> exceptNames)
        {
            var books = Books.FindAll(o => !exceptNames.Contains(o.Name));
            var liked = books.FindAll(o => o.Personalities.Contains(personality));
            return (liked.Count > 0 ? liked : books).GetRandomElement(Random);
        }

        /// <summary>count different books liked by none of the personalities.</summary>
        public List<CoffeeBarBook> GetRandomBook(int count, List<string> exceptPersonalities)
        {
            return Books.FindAll(o => !o.Personalities.Intersect(exceptPersonalities).Any()).GetRandomSpecificNumElement(count, Random);
        }
    }
}
