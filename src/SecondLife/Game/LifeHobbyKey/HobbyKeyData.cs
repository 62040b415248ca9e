using System.Collections.Generic;

namespace SecondLife.Game.LifeHobbyKey
{
    /// <summary>
    /// 爱好
    /// A hobby of an age stage and the things it makes a person wish for as gifts.
    /// </summary>
    public class HobbyKeyData
    {
        public string hobbyKeyName;

        public List<HobbyKeyItem> hobbyKeyItems = new List<HobbyKeyItem>();
    }
}
