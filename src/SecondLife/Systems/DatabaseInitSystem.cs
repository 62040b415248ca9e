namespace SecondLife.Systems
{
    /// <summary>
    /// 数据库初始化系统
    /// LoadNotify is raised while the game's systems come up; its sender is the progress so far, a float from 0 to 1.
    /// </summary>
    public static class DatabaseInitSystem
    {
        public const string LoadNotify = "DatabaseInitSystem.LoadNotify";
    }
}
