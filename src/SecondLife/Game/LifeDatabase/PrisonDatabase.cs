using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeInPrison;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 监狱表
    /// The prison (Data/PrisonDatabase.json): its labours, playground activities, multimedia classes and market goods,
    /// and the texts of a commutation, a labour and a call home.
    /// </summary>
    public class PrisonDatabase
    {
        /// <summary>The labours, the playground's activities and the multimedia room's classes offered a year.</summary>
        private const int YearWorkCount = 3;

        private const int YearMulMediaCount = 2;

        public List<Labourreform> Reforms = new List<Labourreform>();

        public List<PrisonActivity> Playgrounds = new List<PrisonActivity>();

        public List<PrisonActivity> Multimedias = new List<PrisonActivity>();

        /// <summary>The goods the market may stock, with their price in points and the stock of a year.</summary>
        public List<YearPrisonItemData.PrisonItem> Items = new List<YearPrisonItemData.PrisonItem>();

        /// <summary>A granted commutation's texts, which take the years taken off as {0}.</summary>
        public List<string> CommuteSuccessDescriptions = new List<string>();

        public List<string> CommuteFailDescriptions = new List<string>();

        /// <summary>A labour done well's texts, which take the points earned as {0}.</summary>
        public List<string> ReformSuccessDescriptions = new List<string>();

        public List<string> ReformFailDescriptions = new List<string>();

        /// <summary>A call home's texts, warm or cold, which take the relative's appellation as {0} and pronoun as {1}.</summary>
        public List<string> CallWarmDescriptions = new List<string>();

        public List<string> CallColdDescriptions = new List<string>();

        /// <summary>The labours of a year, each with its chance of success drawn.</summary>
        public List<YearPrisonWorkResData.WorkArrange> GetYearWorkData()
        {
            var random = App.Make<IFixedRandom>();
            return Draw(Reforms, YearWorkCount).ConvertAll(reform => new YearPrisonWorkResData.WorkArrange
            {
                Guid = reform.Guid,
                Rect = random.Range(reform.SuccessRate.x, reform.SuccessRate.y, true),
            });
        }

        /// <summary>The classes of a year, each with one of its lessons.</summary>
        public YearPrisonMulMediaResData GetYearMulMediaData()
        {
            var random = App.Make<IFixedRandom>();
            return new YearPrisonMulMediaResData
            {
                ResArranges = Draw(Multimedias, YearMulMediaCount).ConvertAll(media => new YearPrisonMulMediaResData.MulMediaArrange
                {
                    Guid = media.GUID,
                    Name = media.Lessons.GetRandomElement(random),
                }),
            };
        }

        /// <summary>The market's goods of a year, each at its full stock.</summary>
        public YearPrisonItemData GetYearPrisonItem()
        {
            return new YearPrisonItemData
            {
                ResArranges = Items.ConvertAll(item => new YearPrisonItemData.PrisonItem
                {
                    ItemType = item.ItemType, ItemGuid = item.ItemGuid, Score = item.Score, SurNumber = item.SurNumber,
                }),
            };
        }

        /// <summary>How a call with the relative went: warm when they like the prisoner (favourability 50 or more).</summary>
        public string GetCallDesc(LifePlayer relative)
        {
            return (relative.Favorability.Value >= 50 ? CallWarmDescriptions : CallColdDescriptions).GetRandomElement(App.Make<IFixedRandom>());
        }

        private static List<T> Draw<T>(List<T> pool, int count)
        {
            var random = App.Make<IFixedRandom>();
            var left = new List<T>(pool);
            var drawn = new List<T>();
            while (drawn.Count < count && left.Count > 0)
            {
                var item = left[random.Range(0, left.Count)];
                left.Remove(item);
                drawn.Add(item);
            }
            return drawn;
        }
    }
}
