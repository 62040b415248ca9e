namespace SecondLife.API
{
    /// <summary>
    /// 学习事情类型
    /// How a study or work card is done: a question to answer, a mini-game, or a thing that is settled at once by its
    /// chance of success (FORM2).
    /// </summary>
    public enum EnumThingType
    {
        QUESTION,
        MINIGAME,
        FORM2,

        Question = QUESTION,
        MiniGame = MINIGAME,
    }
}
