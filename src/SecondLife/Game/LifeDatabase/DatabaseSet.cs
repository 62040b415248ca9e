using System;
using System.Collections.Generic;
using System.IO;
using CatLib;
using System.Linq;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeEvent;
using UnityEngine;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 数据库集合
    /// The game's data tables and named assets, and the lookups of the careers' tables. A table is read once from
    /// Data/{table's type name}.json and kept; an asset is loaded by its name.
    /// </summary>
    public static class DatabaseSet
    {
        /// <summary>The questions of a high exam paper.</summary>
        private const int HighExamPaperQuestions = 2;

        private static readonly Dictionary<Type, object> s_Databases = new Dictionary<Type, object>();

        /// <summary>The table of type T, read from Data/{T's name}.json on first use.</summary>
        public static T GetDatabase<T>() where T : class
        {
            if (!s_Databases.TryGetValue(typeof(T), out var database))
            {
                var path = Path.Combine(AppContext.BaseDirectory, "Data", typeof(T).Name + ".json");
                database = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
                s_Databases[typeof(T)] = database;
            }
            return (T)database;
        }

        /// <summary>count different middle exam questions of the subject, drawn from the world's random.</summary>
        public static List<Question> GetMiddleExamQuestion(EnumSubject subject, int count)
        {
            return GetDatabase<QuestionDatabase>().MiddleExamQuestions.FindAll(q => q.Subject == subject).GetRandomSpecificNumElement(count);
        }

        /// <summary>The two questions of a high exam paper of the subject, drawn from the world's random.</summary>
        public static List<Question> GetHighExamQuestion(EnumSubject subject)
        {
            return GetDatabase<QuestionDatabase>().HighExamQuestions.FindAll(q => q.Subject == subject).GetRandomSpecificNumElement(HighExamPaperQuestions);
        }

        /// <summary>Each university and the majors the player may apply for: all of them, the art majors only for an art student.</summary>
        public static Dictionary<University, List<Major>> GetAvailableUniversityAndMajors(LifePlayer player)
        {
            return GetDatabase<UniversityDatabase>().UniversitiesCollection.ToDictionary(u => u,
                u => u.SchoolMajors.FindAll(m => !m.IsArtMajor || player.ArtType != ArtType.None));
        }

        /// <summary>The asset (prefab, atlas, material, texture) of this name.</summary>
        /// <summary>The stores of the events that may happen at random, by the ages they happen at.</summary>
        public static Dictionary<Vector2Int, Forest> RandomTree => GetDatabase<EventTreeDatabase>().RandomForests.ToDictionary(forest => forest.AgeRange);

        /// <summary>The stores of the events of places and things of life, by name.</summary>
        public static Dictionary<string, Forest> EventTree => GetDatabase<EventTreeDatabase>().Forests.ToDictionary(forest => forest.Name);

        public static T GetAsset<T>(string name) where T : UnityEngine.Object
        {
            return Resources.Load<T>(name);
        }

        /// <summary>
        /// The work things of the year for the job of the career: one, or two (different) with a chance of
        /// importantRate percent; none when the career has no thing for the job.
        /// </summary>
        public static List<CareerThing> GetRandomAvailableCareerThings(string careerId, int jobId, int importantRate)
        {
            var random = App.Make<IFixedRandom>();
            var available = GetDatabase<CareerDatabase>().FindCareer(careerId).Things.FindAll(thing => thing.MinJobId <= jobId);
            int count = random.Range(0, 100) < importantRate ? 2 : 1;
            var things = new List<CareerThing>();
            while (things.Count < count && available.Count > 0)
            {
                var thing = available[random.Range(0, available.Count)];
                available.Remove(thing);
                things.Add(thing);
            }
            return things;
        }

        /// <summary>True when the self player works for the career at one of the big companies.</summary>
        public static bool CheckIsBigCompany(string careerId)
        {
            var jobData = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData;
            return GetDatabase<CityCompanyDatabase>().Tables.Exists(company => company.Name == jobData?.CompanyName && company.CareerIds.Contains(careerId));
        }

        /// <summary>True for a career of the hidden-profession screen (Academic or Carrier), whose companies offer benefits.</summary>
        public static bool CheckIsProHiden(string careerId)
        {
            var type = GetDatabase<CareerDatabase>().FindCareer(careerId)?.CareerType;
            return type == EnumCareerType.Academic || type == EnumCareerType.Carrier;
        }

        /// <summary>The work thing of this Id in the career.</summary>
        public static CareerThing GetSpecificCareerThing(this int thingId, string careerGuid)
        {
            return GetDatabase<CareerDatabase>().FindCareer(careerGuid).Things.Find(thing => thing.Id == thingId);
        }
    }
}
