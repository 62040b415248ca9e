using Newtonsoft.Json;

namespace SecondLife.Game.LifeSick
{
    /// <summary>
    /// 患病记录
    /// An illness a player has or had: its name in the sickness table and whether it is cured.
    /// </summary>
    public class SickData
    {
        [JsonProperty]
        public string Name { get; internal set; }

        [JsonProperty]
        public bool IsCured { get; internal set; }
    }
}
