namespace SecondLife.UI
{
    /// <summary>
    /// 对话框优先级
    /// Where a shown dialog goes in the dialog queue: a higher value comes up first, equal values in the order
    /// they were shown. A dialog already up stays up until one of a higher value comes, which pushes it back
    /// into the queue (it comes back when that one closes).
    /// Names that stand for one rank point at the most used one; names of a place or moment with no rank in
    /// them rank as Normal.
    /// </summary>
    public enum EnumDialogPriorityType
    {
        Bottom = 0,
        Least = Bottom,
        Low = Bottom,

        Normal = 100,
        ActivityEnd = Normal,
        AssetReplacement = Normal,
        Attribute = Normal,
        CantAfford = Normal,
        Client = Normal,
        CurrentIfHas = Normal,
        CurrentLife = Normal,
        DefaultDialog = Normal,
        Event = Normal,
        Exhibition = Normal,
        Guide = Normal,
        Level1 = Normal,
        Medium = Normal,
        Mid = Normal,
        Middle = Normal,
        middle = Normal,
        NORMAL = Normal,
        NPCEvent = Normal,
        Popup = Normal,
        Single = Normal,
        UI = Normal,
        View = Normal,

        High = 200,
        EDPT_High = High,
        high = High,
        LvTwo = High,
        Raise = High,
        TimelineHigh = High,
        Two = High,
        Up = High,

        Important = 300,
        IMPORTANT = Important,
        Important_1 = Important,

        TopLevel = 400,
        Critical = TopLevel,
        EDPT_Alert = TopLevel,
        Highest = TopLevel,
        System = TopLevel,
        Top = TopLevel,
        Urgent = TopLevel,

        /// <summary>Comes up at once, ahead of a dialog already up.</summary>
        Immediately = 500,
        Emergency = Immediately,
        Interrupt = Immediately
    }
}
