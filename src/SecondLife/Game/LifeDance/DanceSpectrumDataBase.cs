namespace SecondLife.Game.LifeDance
{
    /// <summary>
    /// 舞蹈谱面表
    /// The note spectrum of the dance exam. The exam's screen holds a field of it that nothing fills, and reads no
    /// row of it.
    /// </summary>
    public class DanceSpectrumDataBase
    {
    }
}
