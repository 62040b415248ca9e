namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 药品
    /// A medicine of the pharmacy.
    /// </summary>
    public class MedicineItem : Item
    {
    }
}
