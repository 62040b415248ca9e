using System;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFacial;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Data
{
    /// <summary>
    /// 福利院儿童
    /// A child of the orphanage: name, gender, age (1 to 10), looks, how fond of the player they are (fondness,
    /// from 0) and their look.
    /// </summary>
    public class AdoptChildData
    {
        public string GUID;

        public string FirstName;

        public EnumGender Gender;

        public int Age;

        public int Looks;

        public int LikePercent;

        public LifeAvatar Avatar;

        public LifePlayer.ClothData ClothData;

        [JsonConstructor]
        private AdoptChildData()
        {
        }

        /// <summary>A new child of the gender and name, with age, looks, fondness (10 to 40) and look drawn at random.</summary>
        public AdoptChildData(EnumGender gender, string firstName)
        {
            var random = App.Make<IFixedRandom>();
            GUID = Guid.NewGuid().ToString("N");
            FirstName = firstName;
            Gender = gender;
            Age = random.Range(1, 10, true);
            Looks = random.Range(20, 90, true);
            LikePercent = random.Range(10, 40, true);
            var stage = Age < 3 ? EnumLifeStage.Baby : EnumLifeStage.Child;
            Avatar = DatabaseSet.GetDatabase<AvatarDatabase>().GetRandomAvatar(gender, stage, Looks);
            ClothData = DatabaseSet.GetDatabase<ClothDatabase>().GetRandomDefaultCloth(stage, gender);
        }

        /// <summary>The child settles in with the new family: the fonder of them, the better they look (a tenth of the fondness more, to 100).</summary>
        public void AdjustProperty()
        {
            Looks = Math.Min(100, Looks + LikePercent / 10);
        }
    }
}
