using System.Collections.Generic;
using SecondLife.API;

namespace SecondLife.Game.LifeFacial
{
    /// <summary>
    /// 材质组合
    /// One material of an outfit: the part it dresses, the node of its mesh under the model, its slot when the mesh
    /// carries several materials, and how far each figure swells it (its _ChangeWeight).
    /// </summary>
    public class MaterialUnion
    {
        public EnumModelPart Part;

        /// <summary>The path of the mesh; {0} stands for the hairstyle and {1} for the variant of a mesh that has them.</summary>
        public string Path;

        public bool IsCompositeMaterial;

        public int MaterialIndex;

        public Dictionary<EnumBodyType, float> FatChangeValueDictionary = new Dictionary<EnumBodyType, float>();

        /// <summary>The path of the mesh for the hairstyle and the variant (negative for the one the model wears).</summary>
        public string GetRealPath(int hairId, int variant)
        {
            return string.Format(Path, hairId, variant);
        }
    }
}
