namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物穿戴
    /// The dress a pet wears, by the dress's GUID.
    /// </summary>
    public class PetDress
    {
        public string Guid;
    }
}
