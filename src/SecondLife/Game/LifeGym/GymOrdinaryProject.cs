using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeGym
{
    /// <summary>
    /// 普通健身项目
    /// A workout of the gym, free for members: its price for others and what it does.
    /// </summary>
    public class GymOrdinaryProject
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public long Price;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
