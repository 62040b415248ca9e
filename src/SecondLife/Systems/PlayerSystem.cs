namespace SecondLife.Systems
{
    /// <summary>
    /// 玩家系统
    /// The events raised around bringing a life onto the screen: InitGame before it (the sender is a bool, whether the
    /// top info and main panels open at once), InitGameDone once it is in place.
    /// </summary>
    public static class PlayerSystem
    {
        public const string InitGame = "PlayerSystem.InitGame";

        public const string InitGameDone = "PlayerSystem.InitGameDone";
    }
}
