using SecondLife.API;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Data
{
    /// <summary>
    /// 形象数据
    /// How a person looks in their model: gender, life stage, hair and its colour, skin colour.
    /// </summary>
    public class AvatarData
    {
        public EnumGender Gender;

        public EnumLifeStage LifeStage;

        public int HairID;

        public int HairTexID;

        public int SkinColor;

        /// <summary>A look of this gender and stage drawn at random.</summary>
        public static AvatarData Roll(EnumGender gender, EnumLifeStage lifeStage, IFixedRandom random)
        {
            return new AvatarData
            {
                Gender = gender,
                LifeStage = lifeStage,
                HairID = random.Range(0, 8),
                HairTexID = random.Range(0, 4),
                SkinColor = random.Range(0, 5),
            };
        }
    }
}
