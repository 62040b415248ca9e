namespace SecondLife.Data
{
    /// <summary>
    /// 具体陌生人
    /// A stranger met in the life: their GUID and who they are (data).
    /// </summary>
    public class SpecificStrangerData
    {
        public string GUID;

        public StrangerData data;
    }
}
