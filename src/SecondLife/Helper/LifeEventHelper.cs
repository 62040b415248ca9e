using System;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Helper
{
    /// <summary>
    /// 人生事件助手
    /// Changes to a player made as events: the change is rolled, applied, recorded and saved.
    /// </summary>
    public static class LifeEventHelper
    {
        /// <summary>No bound on the result.</summary>
        private const int NoBound = -1;

        /// <summary>
        /// Changes the player's attribute of this name (Health, Mood, IQ, EQ, Looks, Virtue, Favorability …) by a
        /// number rolled from modifyMin to modifyMax, both included; the result is kept within resultMin..resultMax
        /// where they are not -1, and always within the attribute's own bounds.
        /// </summary>
        public static void ModifyPropertyValueEvent(LifePlayer player, string propertyName, int modifyMin, int modifyMax,
            int resultMin = NoBound, int resultMax = NoBound)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(ModifyIntProperty(player, propertyName, modifyMin, modifyMax, resultMin, resultMax));
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player joined an art training class of this art.</summary>
        public static void IsJoinArtTrainingEvent(LifePlayer player, ArtType artType)
        {
            player.JoinArtTraining(artType);
        }

        /// <summary>The art student chose the university of this GUID to sit the art exam for.</summary>
        public static void SeletedArtSchoolEvent(LifePlayer player, string schoolGuid)
        {
            player.SelectArtSchool(schoolGuid);
        }

        /// <summary>Rolls and applies the change of ModifyPropertyValueEvent; returns its event, not saved yet.</summary>
        internal static EventModifyIntProperty ModifyIntProperty(LifePlayer player, string propertyName, int modifyMin, int modifyMax,
            int resultMin, int resultMax)
        {
            var field = player.GetIntField(propertyName);
            if (field == null)
            {
                throw new ArgumentException("A player has no attribute " + propertyName, nameof(propertyName));
            }
            int value = App.Make<IFixedRandom>().Range(modifyMin, modifyMax, true);
            int result = field.Value + value;
            if (resultMin != NoBound)
            {
                result = Math.Max(result, resultMin);
            }
            if (resultMax != NoBound)
            {
                result = Math.Min(result, resultMax);
            }
            field.Value = result;
            var ev = WingjoyEventsFactory.CreateEvent<EventModifyIntProperty>(player.ID);
            ev.FillData(propertyName, value, field.Value);
            return ev;
        }
    }
}
