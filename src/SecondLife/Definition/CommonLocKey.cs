namespace SecondLife.Definition
{
    /// <summary>
    /// Keys of the localization table that the matchmaking corner names through constants (read with CoreMain.Loc.GS);
    /// a "…Format" text takes the stranger's full name as {0}.
    /// </summary>
    public static class CommonLocKey
    {
        public const string HistoryMatchmakingCornaerHaveFriendBySubmitDataFormat = "[CommonLocKey.HistoryMatchmakingCornaerHaveFriendBySubmitDataFormat]";
        public const string HistoryMatchmakingCornaerHaveFriendFormat = "[CommonLocKey.HistoryMatchmakingCornaerHaveFriendFormat]";
        public const string MatchmakingCornerRefuseRecognizeFormat = "[CommonLocKey.MatchmakingCornerRefuseRecognizeFormat]";
        public const string MatchmakingCornerSubmitData = "[CommonLocKey.MatchmakingCornerSubmitData]";
        public const string MatchmakingHadSubmitData = "[CommonLocKey.MatchmakingHadSubmitData]";
        public const string MatchmakingHadTryRecognizeFormat = "[CommonLocKey.MatchmakingHadTryRecognizeFormat]";
        public const string MatchmakingRecognizeTitle = "[CommonLocKey.MatchmakingRecognizeTitle]";
        public const string ParkPanelDeData = "[CommonLocKey.ParkPanelDeData]";
        public const string VillageOfficePanelHelpToFindLover = "[CommonLocKey.VillageOfficePanelHelpToFindLover]";
    }
}
