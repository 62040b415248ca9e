using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.API;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 餐厅表
    /// The restaurants (Data/RestaurantDatabase.json) and their dishes: a town has RestaurantsInTown of them, a
    /// village market only those of the Fast level; a restaurant's menu holds up to DishesOfEachType dishes of each
    /// section served at its level, the first of them its special. Draws use the world's fixed random.
    /// </summary>
    public class RestaurantDatabase
    {
        public const int RestaurantsInTown = 3;

        public const int DishesOfEachType = 3;

        public List<RestaurantData> Restaurants = new List<RestaurantData>();

        public List<DishesData> Dishes = new List<DishesData>();

        private static IFixedRandom Random => App.Make<IFixedRandom>();

        /// <summary>The restaurants of a town.</summary>
        public List<RestaurantData> GetRestaurants()
        {
            return Restaurants.GetRandomSpecificNumElement(RestaurantsInTown, Random);
        }

        /// <summary>The restaurants of a village market: the plain ones.</summary>
        public List<RestaurantData> GetRestaurantsNormal()
        {
            return Restaurants.FindAll(o => o.RestaurantLevel == RestaurantLevel.Fast);
        }

        /// <summary>The restaurant's menu, section by section, its first dish made the special.</summary>
        public List<DishesData> GetDishes(RestaurantData restaurant)
        {
            var menu = Dishes.FindAll(o => o.Levels.Contains(restaurant.RestaurantLevel)).GroupBy(o => o.DishesType)
                .SelectMany(g => g.ToList().GetRandomSpecificNumElement(DishesOfEachType, Random))
                .Select(o => new DishesData
                {
                    Name = o.Name,
                    DishesType = o.DishesType,
                    Price = o.Price,
                    DishesTagContent = o.DishesTagContent,
                    DishesResults = o.DishesResults,
                }).ToList();
            if (menu.Count > 0)
            {
                menu[0].IsSpecial = true;
            }
            return menu;
        }

        public enum RestaurantLevel
        {
            Fast,
            Family,
            Fancy,
        }

        public class RestaurantData
        {
            public string GUID;

            public string Name;

            public RestaurantLevel RestaurantLevel;
        }

        /// <summary>A dish: its section, price, taste words (matched against a guest's liking), what it does, and the levels of restaurant that serve it.</summary>
        public class DishesData
        {
            public string Name;

            public EnumDishes DishesType;

            public int Price;

            public bool IsSpecial;

            public List<string> DishesTagContent = new List<string>();

            public List<LifeResult> DishesResults = new List<LifeResult>();

            public List<RestaurantLevel> Levels = new List<RestaurantLevel>();
        }
    }
}
