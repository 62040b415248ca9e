using SecondLife.Game.LifeCareer;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 选择艺术方向事件
    /// A player became an art student of this ArtType.
    /// </summary>
    public class EventChooseArt : IEvent
    {
        public int AggregateID { get; set; }

        public ArtType ArtType { get; set; }

        public void FillData(ArtType artType)
        {
            ArtType = artType;
        }
    }
}
