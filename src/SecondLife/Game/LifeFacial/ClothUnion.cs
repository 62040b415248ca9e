using System.Collections.Generic;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 服装组合
    /// An outfit of the model: the materials it is made of.
    /// </summary>
    public class ClothUnion
    {
        public List<MaterialUnion> MaterialUnions = new List<MaterialUnion>();
    }
}
