using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeExhibitionCenter;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.AddressableAssets;
using CatLib;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 会展中心表
    /// The exhibitions a city's exhibition center may hold (Data/ExhibitionCenterDatabase.json), each with what a visit
    /// does and the feedback told of it, and the ticket prefabs of each kind. A year holds up to MaxExhibitions of them.
    /// </summary>
    public class ExhibitionCenterDatabase
    {
        public const int MaxExhibitions = 3;

        public List<ExhibitionCenterTemplate> ExhibitionCenterTemplates = new List<ExhibitionCenterTemplate>();

        public Dictionary<EnumExhibition, List<AssetReference>> TicketPrefabs = new Dictionary<EnumExhibition, List<AssetReference>>();

        /// <summary>The exhibitions of the year in the player's city: none to MaxExhibitions, each at a ticket price rolled in its range.</summary>
        public List<Exhibition> GetExhibitions(LifePlayer player)
        {
            var random = App.Make<IFixedRandom>();
            int count = random.Range(0, MaxExhibitions, true);
            var exhibitions = new List<Exhibition>();
            foreach (var template in ExhibitionCenterTemplates.GetRandomSpecificNumElement(count, random))
            {
                exhibitions.Add(new Exhibition
                {
                    TemplateGUID = template.GUID,
                    Title = template.Title,
                    Desc = template.Desc,
                    EnumExhibition = template.EnumExhibition,
                    TicketPrice = random.Range(template.TicketPrice.x, template.TicketPrice.y, true),
                    TicketPrefabIndex = random.Range(0, TicketPrefabs[template.EnumExhibition].Count),
                    ExtraCareerComprehension = template.ExtraCareerComprehension,
                });
            }
            return exhibitions;
        }

        public AssetReference GetTicketPrefab(EnumExhibition kind, int index)
        {
            return TicketPrefabs[kind][index];
        }

        public class ExhibitionCenterTemplate
        {
            public string GUID;

            public string Title;

            public string Desc;

            public EnumExhibition EnumExhibition;

            /// <summary>The least and most the ticket costs; 0 is free.</summary>
            public Vector2Int TicketPrice;

            public int ExtraCareerComprehension;

            public List<LifeResult> Results = new List<LifeResult>();

            /// <summary>What the player may say of the visit, {0} the exhibition's title.</summary>
            public List<string> FeedbackList = new List<string>();
        }
    }
}
