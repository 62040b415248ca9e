using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Game.LifeBar;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 酒吧表
    /// The bar's drinks and snacks (Data/BarDatabase.json); the day's menu holds MenuDrinks drinks and MenuRefreshments
    /// snacks of them. Draws use the world's fixed random.
    /// </summary>
    public class BarDatabase
    {
        public const int MenuDrinks = 4;

        public const int MenuRefreshments = 3;

        /// <summary>How many drinks a stranger's taste is guessed among.</summary>
        public const int ComunicateDrinks = 3;

        public List<BarDrinks> Drinks = new List<BarDrinks>();

        public List<BarRefreshments> Refreshments = new List<BarRefreshments>();

        private static IFixedRandom Random => App.Make<IFixedRandom>();

        /// <summary>The day's menu: drinks first, then snacks.</summary>
        public List<BarItem> GetBarOrderItems()
        {
            var items = new List<BarItem>(Drinks.GetRandomSpecificNumElement(MenuDrinks, Random));
            items.AddRange(Refreshments.GetRandomSpecificNumElement(MenuRefreshments, Random));
            return items;
        }

        /// <summary>The drink (isDrink) or snack of the GUID; null for none.</summary>
        public BarItem GetBarItemByGuid(string guid, bool isDrink)
        {
            return isDrink ? Drinks.Find(o => o.GUID == guid) : Refreshments.Find(o => o.GUID == guid);
        }

        /// <summary>A drink of one of the tags (any drink when none has them, or for no tags).</summary>
        public BarDrinks GetBarRandomDrink(List<string> tags)
        {
            var liked = tags == null ? new List<BarDrinks>() : Drinks.FindAll(o => o.TagContent.Intersect(tags).Any());
            return (liked.Count > 0 ? liked : Drinks).GetRandomElement(Random);
        }

        /// <summary>
        /// The drinks a stranger's taste is guessed among: the drink they have first, then others that share none of
        /// their liked tags (any others when too few).
        /// </summary>
        public List<BarDrinks> GetBarComunicateDrinks(List<string> tags, BarDrinks right)
        {
            var others = Drinks.FindAll(o => o != right && (tags == null || !o.TagContent.Intersect(tags).Any()));
            if (others.Count < ComunicateDrinks - 1)
            {
                others = Drinks.FindAll(o => o != right);
            }
            var drinks = new List<BarDrinks> { right };
            drinks.AddRange(others.GetRandomSpecificNumElement(ComunicateDrinks - 1, Random));
            return drinks;
        }
    }
}
