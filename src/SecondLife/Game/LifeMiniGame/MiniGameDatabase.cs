namespace SecondLife.Game.LifeMiniGame
{
    /// <summary>
    /// 小游戏表
    /// The mini-games' numbers (Data/MiniGameDatabase.json): the road test's.
    /// </summary>
    public class MiniGameDatabase
    {
        public DriveTestGame DriveTestGameConfig = new DriveTestGame();
    }
}
