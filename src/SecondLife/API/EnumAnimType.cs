namespace SecondLife.API
{
    /// <summary>
    /// The animation a dialog plays when it comes up. Animations are not drawn in this build.
    /// </summary>
    public enum EnumAnimType
    {
        Default,
        Activity,
        DeskWriteShow,
        DialogWithTextFadeIn,
        Enter,
        Fade,
        Geting,
        Happy,
        NONE,
        Normal,
        NormalActions,
        normalDialog,
        Npc0,
        OnceAnimation,
        OnlyDialog,
        Right,
        Scale,
        Show,
        Skip,
        Speaking,
        Up,
        WoodA,
        Zero_Two,
        弹出关闭,
        None = NONE
    }
}
