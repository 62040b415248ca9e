using UnityEngine;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 美容项目
    /// A grooming project: its base price range, whether bigger pets pay more, and what it does to the pet.
    /// </summary>
    public class PetGroomingProject
    {
        public string GUID;

        public string Name;

        public bool DifferentPriceBySize;

        public Vector2Int PriceRange;

        public int LooksChange;

        public int MoodChange;
    }
}
