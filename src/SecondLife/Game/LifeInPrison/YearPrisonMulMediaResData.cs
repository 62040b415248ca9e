using System.Collections.Generic;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 本年多媒体课程
    /// The classes of the multimedia room this year, each one of the room's kinds with the lesson's name, and whether
    /// one was taken.
    /// </summary>
    public class YearPrisonMulMediaResData
    {
        public bool IsDone;

        public List<MulMediaArrange> ResArranges = new List<MulMediaArrange>();

        public class MulMediaArrange
        {
            public string Guid;

            public string Name;
        }
    }
}
