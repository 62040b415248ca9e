using CatLib;

namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 音效事件
    /// The sound events a dialog or panel posts when it comes up (the names of the game's sound bank).
    /// </summary>
    public static class AkEng
    {
        /// <summary>The notice sound of the main play (a dialog of the careers coming up).</summary>
        public static void MainPlayNotify()
        {
            App.Make<AudioManager>().Play(EnumSfxAudio.Notice);
        }
    }
}
