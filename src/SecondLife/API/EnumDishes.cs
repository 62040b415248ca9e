namespace SecondLife.API
{
    /// <summary>
    /// 菜品类型
    /// The sections of a restaurant's menu.
    /// </summary>
    public enum EnumDishes
    {
        Food,
        Vegetarianism,
        Soup,
        Dessert,
        Drink,
    }
}
