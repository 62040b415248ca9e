using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using SecondLife.API;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 物品数据库
    /// The item table (Data/ItemDatabase.json): the goods of each shop, and the draws the shops make from them for
    /// a year. Draws use the world's fixed random.
    /// </summary>
    public class ItemDatabase
    {
        public List<SnacksItem> Snacks = new List<SnacksItem>();

        public List<SupermarketItem> SupermarketItems = new List<SupermarketItem>();

        public List<BagItem> Bags = new List<BagItem>();

        public List<StrongBoxItem> StrongBoxItems = new List<StrongBoxItem>();

        public List<LuckyItem> Luckys = new List<LuckyItem>();

        public List<MedicineItem> Medicines = new List<MedicineItem>();

        public List<DigitalItem> DigitalProducts = new List<DigitalItem>();

        public List<BookItem> Books = new List<BookItem>();

        public List<DessertItem> Desserts = new List<DessertItem>();

        /// <summary>The bags the clothes shop packs an outfit in.</summary>
        public DatabaseCollection<Item> ClothBags = new DatabaseCollection<Item>();

        /// <summary>The icon of the pharmacy's scales.</summary>
        public AssetReferenceSprite Weight;

        private static IFixedRandom Random => App.Make<IFixedRandom>();

        public List<BagItem> GetRandomBags(int count)
        {
            return Bags.GetRandomSpecificNumElement(count, Random);
        }

        public List<StrongBoxItem> GetRandomStrongBox(int count)
        {
            return StrongBoxItems.GetRandomSpecificNumElement(count, Random);
        }

        public List<LuckyItem> GetRandomLuckys(int count)
        {
            return Luckys.GetRandomSpecificNumElement(count, Random);
        }

        public List<MedicineItem> GetRandomMedicines(int count)
        {
            return Medicines.GetRandomSpecificNumElement(count, Random);
        }

        /// <summary>
        /// The supermarket's goods on special terms this year: disCount to be sold cheaper, then upCount dearer, drawn
        /// from the snacks and bags it gets in (never from its everyday goods, which GetRandomSupermarket draws).
        /// </summary>
        public List<Item> GetRandomSupermarketDiscountAndPriceMarkup(int disCount, int upCount)
        {
            var pool = new List<Item>(Snacks);
            pool.AddRange(Bags);
            return pool.GetRandomSpecificNumElement(disCount + upCount, Random);
        }

        /// <summary>count of the supermarket's everyday goods.</summary>
        public List<SupermarketItem> GetRandomSupermarket(int count)
        {
            return SupermarketItems.GetRandomSpecificNumElement(count, Random);
        }

        /// <summary>A good the supermarket may sell: an everyday good, a snack or a bag.</summary>
        public Item GetSupermarketItemByGUID(string guid)
        {
            return (Item)SupermarketItems.Find(o => o.GUID == guid) ?? (Item)Snacks.Find(o => o.GUID == guid) ?? Bags.Find(o => o.GUID == guid);
        }

        /// <summary>count different goods of the village co-op (供销社) for a year: its everyday goods, snacks and medicines.</summary>
        public List<Item> GetRandomStallItems(int count)
        {
            return StallItems().ToList().GetRandomSpecificNumElement(count, Random);
        }

        /// <summary>A good the co-op may sell; null for none.</summary>
        public Item GetStallItemByGUID(string guid)
        {
            return StallItems().FirstOrDefault(o => o.GUID == guid);
        }

        private IEnumerable<Item> StallItems()
        {
            return SupermarketItems.Cast<Item>().Concat(Snacks).Concat(Medicines);
        }

        /// <summary>The digital store's products this year: the whole regular range and one limited edition.</summary>
        public List<DigitalItem> Get3CStoreDigitalProduct()
        {
            var products = DigitalProducts.FindAll(o => o.TimeStyle == EnumDigitalTimeStyle.Normal);
            products.AddRange(DigitalProducts.FindAll(o => o.TimeStyle == EnumDigitalTimeStyle.Limit).GetRandomSpecificNumElement(1, Random));
            return products;
        }

        /// <summary>
        /// The book store's books of a period: saleCount books for sale and, apart from them, shelfCount books on the
        /// reading shelf (fewer when the table has not got so many).
        /// </summary>
        public (List<BookItem> forSale, List<BookItem> shelf) GetBooksItem(int shelfCount, int saleCount)
        {
            var books = Books.GetRandomSpecificNumElement(shelfCount + saleCount, Random);
            int sale = System.Math.Min(saleCount, books.Count);
            return (books.GetRange(0, sale), books.GetRange(sale, books.Count - sale));
        }

        /// <summary>The day's picks of a place: of the coffee bar, its desserts, books and snacks.</summary>
        public List<Item> GetRandomReconmentItems(int count, EnumActivitiesType activity)
        {
            var pool = new List<Item>(Desserts);
            pool.AddRange(Books);
            pool.AddRange(Snacks);
            return pool.GetRandomSpecificNumElement(count, Random);
        }

        /// <summary>The book of the GUID; null for none.</summary>
        public BookItem GetBookByGUID(string guid)
        {
            return Books.Find(o => o.GUID == guid);
        }

        /// <summary>The item of this type and GUID; null for none.</summary>
        public Item GetItemWithTypeAndID(EnumItemType itemType, string guid)
        {
            return AllItems().FirstOrDefault(o => o.ItemType == itemType && o.GUID == guid);
        }

        /// <summary>The item of this type and name; null for none.</summary>
        public Item GetItemWithTypeAndName(EnumItemType itemType, string name)
        {
            return AllItems().FirstOrDefault(o => o.ItemType == itemType && o.Name == name);
        }

        private IEnumerable<Item> AllItems()
        {
            return Snacks.Cast<Item>().Concat(SupermarketItems).Concat(Bags).Concat(StrongBoxItems).Concat(Luckys)
                .Concat(Medicines).Concat(DigitalProducts).Concat(Books).Concat(Desserts).Concat(ClothBags.Values);
        }

        /// <summary>
        /// The medicines, snacks, luckys and bags stand in the order their shops sort a year's goods in (by GUID, the
        /// lucky and bag shops' dearest first), the order a shop's saved store is read back in, so that each good keeps
        /// its stock and the specials their marks.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Medicines.Sort();
            Snacks.Sort();
            Luckys.Sort();
            CustomHelper.SortExotic(Luckys);
            Bags.Sort();
            CustomHelper.SortExotic(Bags);
        }
    }
}
