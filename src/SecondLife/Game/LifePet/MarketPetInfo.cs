using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 市场宠物信息
    /// A pet on sale at this year's pet market, with the attributes it was rolled with; an adoptable one is given
    /// away.
    /// </summary>
    public class MarketPetInfo
    {
        public string GUID;

        public string Name;

        public int Age;

        public EnumPetGender Gender;

        public string SpeciesId;

        public string BreedId;

        public int Favorbility;

        public int Mood;

        public int Health;

        public int IQ;

        public int Looks;

        public bool IsAdopt;

        public int SellPrice;

        public PetBreed GetBreedData()
        {
            return DatabaseSet.GetDatabase<PetDatabase>().FindPetBreed(SpeciesId, BreedId);
        }

        /// <summary>The name with the breed and age, for the market's list.</summary>
        public string GetDesc()
        {
            return string.Format(CoreMain.Loc.GS("[Pet.DescFormat]"), Name, GetBreedData().Name, Age);
        }
    }
}
