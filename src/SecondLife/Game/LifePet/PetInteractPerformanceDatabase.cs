using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物互动表现表
    /// How a pet answers a touch (Data/PetInteractPerformanceDatabase.json).
    /// </summary>
    public class PetInteractPerformanceDatabase
    {
        public List<PetInteractPerformance> Tables = new List<PetInteractPerformance>();

        /// <summary>The animation for a touch of this kind on this part.</summary>
        public string FindBaseInteractAnim(EnumFeedbackInvoke invoke, EnumPetModelPart part)
        {
            return Tables.Find(o => o.Invoke == invoke && o.Part == part).Anim;
        }
    }
}
