using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem.Books;
using SecondLife.Game.LifeMarket;

namespace SecondLife.Data
{
    /// <summary>
    /// 具体陌生人
    /// A stranger met this year (at the park, the matchmaking corner, the cinema …): their own GUID, age, how much
    /// they like the self player's kind of people, their family's wealth (0 poor to 3 rich), the pet they bring
    /// along and the data they join the life with.
    /// </summary>
    public class SpecificStrangerData
    {
        public string GUID;

        public int Age;

        public int LikePercent;

        public int FamilyCondition;

        public LifePlayer.PetData CarryPet;

        public StrangerData data;

        /// <summary>The drink the stranger has in the bar (its GUID).</summary>
        public string DrinkGuid;

        /// <summary>The films the stranger likes, met in the cinema.</summary>
        public PersonalityMovieData FavorMovieData;

        [JsonProperty]
        private CoffeeBarBook m_ReaddingBook;

        /// <summary>The book the stranger reads in the coffee bar, one that the stranger's personality likes; drawn when first asked for.</summary>
        [JsonIgnore]
        public CoffeeBarBook ReaddingBook => m_ReaddingBook ??= DatabaseSet.GetDatabase<CoffeeBarFriendQuestionDatabase>().GetRandomBook(data.PersonalityName, new List<string>());

        public string GetFullName()
        {
            return data.LastName + data.FirstName;
        }
    }
}
