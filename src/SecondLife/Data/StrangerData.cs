using SecondLife.Game.LifeFacial;

namespace SecondLife.Data
{
    /// <summary>
    /// 陌生人数据
    /// Who a stranger is: here, the looks and clothes their model shows.
    /// </summary>
    public class StrangerData
    {
        public LifeAvatar Avatar;

        public LifePlayer.ClothData ClothData;
    }
}
