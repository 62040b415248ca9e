using Cysharp.Threading.Tasks;
using SecondLife.API;
using UnityEngine;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 角色外貌
    /// A person's looks as the model shows them: gender, the life stage the looks are of, the face, and the hairstyle
    /// (HairID, its place among AvatarDatabase.GetHairs of the gender and stage) in its colour (HairTexID, a texture of
    /// that hairstyle), the outfit of the model (ClothID, its place among ModelFatWeightDatabase's cloth unions of the
    /// gender and stage) and the skin's colour.
    /// </summary>
    public class LifeAvatar
    {
        public EnumGender Gender;

        public EnumLifeStage LifeStage;

        public int FaceID;

        public int HairID;

        public int HairTexID;

        /// <summary>The lightest skin, shade 0.</summary>
        public static readonly Color LightSkin = new Color(1f, 0.87f, 0.77f);

        /// <summary>The darkest skin, shade 100.</summary>
        public static readonly Color DarkSkin = new Color(0.55f, 0.38f, 0.27f);

        public int ClothID;

        public Color SkinColor = LightSkin;

        /// <summary>Puts the looks on a model: the skin's colour on the body material, the outfit's texture on the cloth material and the face's on the model's face.</summary>
        public UniTask SetAvatar(Material body, Material cloth, Transform model)
        {
            if (body != null)
            {
                body.color = SkinColor;
            }
            if (cloth != null)
            {
                cloth.SetTexture("_MainTex", Resources.Load<Texture>($"Cloth_{Gender}_{LifeStage}_{ClothID}"));
            }
            model.Find("Root/Face").GetComponent<SkinnedMeshRenderer>().material.SetTexture("_MainTex", Resources.Load<Texture>($"Face_{Gender}_{FaceID}"));
            return UniTask.CompletedTask;
        }

        public LifeAvatar Clone()
        {
            return (LifeAvatar)MemberwiseClone();
        }
    }
}
