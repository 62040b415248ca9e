using SecondLife.API;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 角色外貌
    /// A person's looks as the model shows them: gender, the life stage the looks are of, the face, and the hairstyle
    /// (HairID, its place among AvatarDatabase.GetHairs of the gender and stage) in its colour (HairTexID, a texture of
    /// that hairstyle).
    /// </summary>
    public class LifeAvatar
    {
        public EnumGender Gender;

        public EnumLifeStage LifeStage;

        public int FaceID;

        public int HairID;

        public int HairTexID;

        public LifeAvatar Clone()
        {
            return (LifeAvatar)MemberwiseClone();
        }
    }
}
