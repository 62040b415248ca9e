using SecondLife.Game.LifeCareer;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 参加艺术培训事件
    /// A player joined an art training class of this ArtType.
    /// </summary>
    public class EventJoinArtTraining : IEvent
    {
        public int AggregateID { get; set; }

        public ArtType ArtType { get; set; }

        public void FillData(ArtType artType)
        {
            ArtType = artType;
        }
    }
}
