namespace SecondLife.API
{
    /// <summary>
    /// 人生仪表盘
    /// The facts of the saved world that the start and the shops read.
    /// </summary>
    public interface ILifeDashboard
    {
        /// <summary>The ID of the self player of the saved life; 0 when there is no life yet.</summary>
        int PlayerID { get; }

        /// <summary>The years the life has run; a change tells the shops a new year has come.</summary>
        int GameTime { get; }

        /// <summary>Set by the debug panel once it is used.</summary>
        bool IsDebug { get; set; }
    }
}
