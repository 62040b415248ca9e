using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 家庭培养
    /// A course of family training of the table: for people of an age range, its fee and years, and what each year of
    /// it adds to the one who attends.
    /// </summary>
    public class FamilyTraining
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Description;

        public long Cost;

        public int NeedYear;

        public Vector2Int AgeRange;

        public List<RelationshipActionResult> Results = new List<RelationshipActionResult>();
    }
}
