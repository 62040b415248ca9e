using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 人生关系
    /// The rules of the year that belong to the player's relations.
    /// </summary>
    public static class LifeRealtionship
    {
        /// <summary>
        /// 每年广告免费家庭培养
        /// Each year one course of family training for each relative may be had for free behind an ad.
        /// </summary>
        public static class YearFamilyAdTrain
        {
            /// <summary>
            /// The GUID of this year's free course for the player, drawn once a year from the courses the player does
            /// not attend yet; null when there is none.
            /// </summary>
            public static string GetPlaceId(LifePlayer player, List<LifePlayer.DoingFamilyTrainingThing> things)
            {
                string key = "YearFamilyAdTrain_" + player.ID;
                if (Life.CurrentLife.GetTriggerBehaviorUserData(key) is string guid)
                {
                    return guid;
                }
                var open = things.FindAll(t => player.DoingFamilyTrainingThings.Find(d => d.GUID == t.GUID) == null);
                if (open.Count == 0)
                {
                    return null;
                }
                guid = open[App.Make<IFixedRandom>().Range(0, open.Count)].GUID;
                Life.CurrentLife.TriggerBehavior(key, guid);
                return guid;
            }
        }
    }
}
