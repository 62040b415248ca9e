using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeFacial;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 公司艺人
    /// Another star of the company, who offers to share a stage: agreeing brings the star the heat the other
    /// brings (from MinHeat to MaxHeat). Their looks and clothes make their model for the dialog.
    /// </summary>
    public class StarNPC
    {
        public const int MinHeat = 10;

        public const int MaxHeat = 30;

        public string Name;

        public int Heat;

        public LifeAvatar Avatar;

        public LifePlayer.ClothData Cloth;

        public string Content;

        public static StarNPC Draw(LifePlayer player)
        {
            var random = App.Make<IFixedRandom>();
            var names = DatabaseSet.GetDatabase<NameDatabase>();
            var gender = random.Range(0, 2) == 0 ? EnumGender.Male : EnumGender.Female;
            var name = names.GetRandomLastName() + (gender == EnumGender.Male ? names.GetRandomMaleName() : names.GetRandomFemaleName());
            return new StarNPC
            {
                Name = name,
                Heat = random.Range(MinHeat, MaxHeat, true),
                Avatar = new LifeAvatar { Gender = gender, LifeStage = EnumLifeStage.Four },
                Cloth = DatabaseSet.GetDatabase<ClothDatabase>().GetRandomDefaultCloth(EnumLifeStage.Four, gender),
                Content = string.Format(CoreMain.Loc.GS("[StarCompany.CoStageContent]"), player.StarCore.Contract.CompanyName, name),
            };
        }

        /// <summary>The star shares the stage: the heat rises, the history keeps it and the offer is done with.</summary>
        public void CooperateStage(LifePlayer player)
        {
            player.StarCore.AddHeat(player, Heat, Name);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[StarCompany.CoStageHistory]"), Name, Heat));
            Life.CurrentLife.ClearTirggerBehavior(Definition.ConstantVariable.Constant.LocStr.BigCompanyCoStage);
        }
    }
}
