namespace SecondLife.Systems
{
    /// <summary>
    /// 人生特殊事件系统
    /// The special turns of a life (exams, the other way to art …), told to the screens as events on the event
    /// dispatcher under these names.
    /// </summary>
    public class LifeSpecialSystem
    {
        /// <summary>The offer of the other way to art is over (the player joined an art class or turned it down).</summary>
        public const string HideAnotherWayBecomeArt = "LifeSpecialSystem.HideAnotherWayBecomeArt";

        /// <summary>The middle exam, and the high exam with its application, are over.</summary>
        public const string HideMiddleExam = "LifeSpecialSystem.HideMiddleExam";

        public const string HideHighExam = "LifeSpecialSystem.HideHighExam";
    }
}
