using UnityEngine;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物疫苗
    /// A vaccine for one species (by its name): its price range and the illness it keeps away.
    /// </summary>
    public class PetVaccine
    {
        public string GUID;

        public string Name;

        public string SpeciesCategory;

        public Vector2Int PriceRange;

        public string PreventSick;
    }
}
