namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 大牌牌面
    /// The face card a star played this year and the star weight it cost.
    /// </summary>
    public class StarWeightFace
    {
        public EnumFaceEffect FaceEffect;

        public int Cost;
    }
}
