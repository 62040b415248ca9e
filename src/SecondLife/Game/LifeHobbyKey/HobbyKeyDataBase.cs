using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeHobbyKey
{
    /// <summary>
    /// 爱好数据库
    /// The hobby table (Data/HobbyKeyDataBase.json): the hobbies of each age stage and the gifts each makes a person
    /// wish for, and the likings people have of each kind of goods. Draws use the world's fixed random.
    /// </summary>
    public class HobbyKeyDataBase
    {
        /// <summary>The most gifts a person wishes for at once.</summary>
        private const int MaxWishes = 2;

        public List<HobbyKeyAgeStageData> hobbyKeyAgeStageDatas = new List<HobbyKeyAgeStageData>();

        /// <summary>The likings of each kind of goods (the words of the goods' tags).</summary>
        public Dictionary<EnumGoodsTag, List<string>> PreferenceTags = new Dictionary<EnumGoodsTag, List<string>>();

        /// <summary>
        /// The gifts the player's hobby (AgestageHobbyKey, "stage/hobby") makes them wish for now: one or two of the
        /// hobby's things, each wished in a number drawn from its range; none without a hobby.
        /// </summary>
        public List<HobbyKeyItem> GetHobbyKeyItems(LifePlayer player)
        {
            var key = (player.AgestageHobbyKey ?? string.Empty).Split('/');
            var hobby = key.Length < 2 ? null : hobbyKeyAgeStageDatas.Find(o => o.ageStageName == key[0])?.hobbyKeyDatas.Find(o => o.hobbyKeyName == key[1]);
            if (hobby == null)
            {
                return new List<HobbyKeyItem>();
            }
            var random = App.Make<IFixedRandom>();
            int count = random.Range(1, System.Math.Min(MaxWishes, hobby.hobbyKeyItems.Count), true);
            return hobby.hobbyKeyItems.GetRandomSpecificNumElement(count, random).Select(o => new HobbyKeyItem
            {
                SelectItemDatabase = o.SelectItemDatabase,
                item = o.item,
                count = new UnityEngine.Vector2Int(0, random.Range(o.count.x, o.count.y, true)),
            }).ToList();
        }

        /// <summary>What a new person likes: one or two likings of each kind of goods.</summary>
        public Dictionary<EnumGoodsTag, List<string>> RollPreferences()
        {
            var random = App.Make<IFixedRandom>();
            return PreferenceTags.ToDictionary(o => o.Key, o => o.Value.GetRandomSpecificNumElement(random.Range(1, 2, true), random));
        }
    }
}
