using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Game.LifeRestaurant;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 咖啡吧表
    /// The coffee bar's dishes (Data/CoffeeBarDatabase.json); its menu holds DishesOfEachType of each column, drawn
    /// with the world's fixed random.
    /// </summary>
    public class CoffeeBarDatabase
    {
        public const int DishesOfEachType = 3;

        public List<CoffeeBarDishesData> Dishes = new List<CoffeeBarDishesData>();

        /// <summary>The menu: up to DishesOfEachType dishes of each column, column by column.</summary>
        public List<CoffeeBarDishesData> GetDishes()
        {
            var random = App.Make<IFixedRandom>();
            return Dishes.GroupBy(o => o.DishesType)
                .SelectMany(g => g.ToList().GetRandomSpecificNumElement(DishesOfEachType, random)).ToList();
        }
    }
}
