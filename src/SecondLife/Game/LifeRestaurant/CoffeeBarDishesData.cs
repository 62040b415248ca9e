using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeRestaurant
{
    /// <summary>
    /// 咖啡吧菜品
    /// A dish of the coffee bar: its name, column, price, taste words (matched against a guest's liking) and what it
    /// does to the one who has it.
    /// </summary>
    public class CoffeeBarDishesData
    {
        public string Name;

        public EnumCoffeeBarDishes DishesType;

        public int Price;

        public List<string> TagContent = new List<string>();

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
