/*
 * Names the life moments that can be photographed for the death review;
 * DeathReviewDatabase.PointDescs maps a moment to the format of the words under its photo.
 */
namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 回顾节点
    /// The moments of a life photographed for the death review.
    /// </summary>
    public enum EnumDeathReviewPoint
    {
        /// <summary>
        /// ParseFileName uses this entry's format for any moment that has none of its own.
        /// </summary>
        None,
        KnowledgeAdding,
        MiddleExamEnd,
        Supreme_Brain,
        SCHOOL_CARD,
        VoluntarilyPhoto,
        PetCompetitionReward,
        Apple,
        BirthDayCardCorrect,
        BirthDayCardMiss,
        CyberBossIntimate,
        GangBossIntimate,
        DarkOverGift,
        HappyGift,
        HappyPickCoin,
        RabbitGift,
        MoonSheChest,
        MoonSheGift,
        MoonSheRequestArm,
        MoonSheRequestCrystal,
        MoonSheRequestHeart,
        MoonSheRequestMouth,
        MoonSheTaskItem,
    }
}
