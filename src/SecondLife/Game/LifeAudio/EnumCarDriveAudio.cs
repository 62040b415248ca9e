namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 驾考音效
    /// The sounds of the driving test.
    /// AudioManager plays a value from the clip EnumCarDriveAudio/ followed by the value's name.
    /// </summary>
    public enum EnumCarDriveAudio
    {
        Driver_Exam_EngineLoop,
        Driver_Exam_EngineStart,
        Driver_Exam_TurnSignal,
        Driver_Exam_BackUp,
    }
}
