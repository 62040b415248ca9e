namespace SecondLife.Game.LifeRestaurant
{
    /// <summary>
    /// 咖啡吧菜品类型
    /// The columns of the coffee bar's menu.
    /// </summary>
    public enum EnumCoffeeBarDishes
    {
        Drink,
        Desert,
        FrozenDessert,
    }
}
