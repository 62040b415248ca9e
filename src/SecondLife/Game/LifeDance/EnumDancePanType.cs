namespace SecondLife.Game.LifeDance
{
    /// <summary>
    /// 舞蹈音符盘类型
    /// The colour of a note pan that moves along a line of the dance exam's board.
    /// </summary>
    public enum EnumDancePanType
    {
        bluePain,
        redPain,
    }
}
