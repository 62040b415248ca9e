namespace SecondLife.Data
{
    /// <summary>
    /// 角色服装
    /// The clothes a person's model wears: the model of the outfit and its version.
    /// </summary>
    public class PlayerClothData
    {
        public int ModelIndex;

        public int Version;
    }
}
