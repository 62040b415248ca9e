using System.Collections.Generic;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 本年劳动安排
    /// The labours offered this year, each with its chance of success (Rect, in percent), the one done (ChooseGuid,
    /// empty for none) and whether it went well.
    /// </summary>
    public class YearPrisonWorkResData
    {
        public string ChooseGuid;

        public bool isSuccess;

        public List<WorkArrange> ResArranges = new List<WorkArrange>();

        public class WorkArrange
        {
            public string Guid;

            public int Rect;
        }
    }
}
