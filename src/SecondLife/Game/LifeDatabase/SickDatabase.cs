using System.Collections.Generic;
using SecondLife.Game.LifeSick;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 疾病表
    /// The illnesses and the plastic surgeries of the hospital (Data/SickDatabase.json), and the picture of a cure.
    /// </summary>
    public class SickDatabase
    {
        public List<Sick> Sicks = new List<Sick>();

        public List<Plastic> Plastics = new List<Plastic>();

        public AssetReferenceSprite CureIcon;

        /// <summary>The illness of this name or GUID; null for none.</summary>
        public Sick GetSick(string nameOrGuid)
        {
            return Sicks.Find(o => o.Name == nameOrGuid || o.GUID == nameOrGuid);
        }
    }
}
