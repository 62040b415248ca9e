namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 公司要求
    /// What a star's company asks to be done soon: go to a place of the schedule (SchedulePlace) within the years
    /// given, or pay the fine; the heat it brings when done.
    /// </summary>
    public class CompanyReq
    {
        public string GroupName;

        public string ReqDesc;

        public EnumSchedulePlace SchedulePlace;

        public int LimitYears;

        public long Fine;

        public int RewardHeat;

        /// <summary>Whether the requirement's window was shown by itself once.</summary>
        public bool HadAutoShow;

        public string GetLimitDesc()
        {
            return string.Format("请在{0}年内完成", LimitYears);
        }

        public string GetFineDesc()
        {
            return string.Format("未完成将被罚款{0}元", Fine);
        }
    }
}
