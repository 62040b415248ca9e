using System.Collections.Generic;
using SecondLife.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 领养描述表
    /// The texts of the orphanage (Data/AdoptDescriptionDatabase.json): why an adoption fails, a happy adoption, and
    /// how playing with a child goes by the child's face. {0} is the child's name, {1} 他 or 她, {2} the partner.
    /// </summary>
    public class AdoptDescriptionDatabase
    {
        public Dictionary<EnumAdoptResult, List<string>> AdoptDescriptions = new Dictionary<EnumAdoptResult, List<string>>();

        public List<string> AdoptOKDescriptions = new List<string>();

        public Dictionary<EnumAdoptFace, List<string>> ChatOKDescriptions = new Dictionary<EnumAdoptFace, List<string>>();

        public Dictionary<EnumAdoptFace, List<string>> ChatFailDescriptions = new Dictionary<EnumAdoptFace, List<string>>();
    }
}
