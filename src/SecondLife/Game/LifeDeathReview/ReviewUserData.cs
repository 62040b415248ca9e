namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 回顾数据
    /// A moment to photograph for the death review (the sender of PhotoHelper.TakeDeathReviewPhotoEvent): which
    /// moment, and up to two words about it (a name, a score, an ID).
    /// </summary>
    public class ReviewUserData
    {
        public ReviewUserData(EnumDeathReviewPoint deathReviewPoint, string param1, string param2 = "")
        {
            DeathReviewPoint = deathReviewPoint;
            Param1 = param1;
            Param2 = param2;
        }

        public EnumDeathReviewPoint DeathReviewPoint { get; }

        public string Param1 { get; }

        public string Param2 { get; }
    }
}
