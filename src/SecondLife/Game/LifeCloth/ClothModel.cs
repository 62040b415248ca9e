using System.Collections.Generic;

namespace SecondLife.Game.LifeCloth
{
    /// <summary>
    /// 服装模型
    /// A cut of outfit: the components its jacket, trousers and shoes are made of, in the order ClothData's
    /// JacketIndexs, PantIndexs and ShoeIndexs keep their variants.
    /// </summary>
    public class ClothModel
    {
        public List<string> JacketComponents = new List<string>();

        public List<string> PantComponents = new List<string>();

        public List<string> ShoeComponents = new List<string>();
    }
}
