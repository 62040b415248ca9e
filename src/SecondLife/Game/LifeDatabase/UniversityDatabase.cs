using System.Collections.Generic;
using System.Linq;
using SecondLife.API;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 大学表
    /// School and university life (Data/UniversityDatabase.json): the universities, the campus events, the study cards
    /// (and the art cards of art students), and the honours of the year.
    /// </summary>
    public class UniversityDatabase
    {
        /// <summary>The study cards offered in a year.</summary>
        private const int CardsAYear = 2;

        public List<University> UniversitiesCollection = new List<University>();

        public List<UniversityActivity> UniversitiesActivityCollection = new List<UniversityActivity>();

        public List<StudyThing> StudyThings = new List<StudyThing>();

        public List<StudyThing> ArtStudyThings = new List<StudyThing>();

        public List<LifeReward> StudyRewards = new List<LifeReward>();

        public StudyThing GetStudyThingById(int id)
        {
            return StudyThings.Find(thing => thing.Id == id);
        }

        public StudyThing GetArtStudyThing(ArtType artType, int id)
        {
            return ArtStudyThings.Find(thing => thing.ArtType == artType && thing.Id == id);
        }

        /// <summary>
        /// Two different cards of the school year: each is an important card with the chance importantRate (in
        /// percent) while one is left, else an ordinary one.
        /// </summary>
        public List<StudyThing> GetRandomAvailableStudyThings(EnumGrade grade, int importantRate)
        {
            return DrawStudyThings(grade, importantRate, CardsAYear);
        }

        /// <summary>An ordinary card of the school year and an art card of the art.</summary>
        public List<StudyThing> GetRandomAvailableArtStudyThings(EnumGrade grade, ArtType artType)
        {
            var things = DrawStudyThings(grade, 0, 1);
            var art = ArtStudyThings.FindAll(thing => thing.ArtType == artType);
            if (art.Count > 0)
            {
                things.Add(art.GetRandomElement());
            }
            return things;
        }

        public Major FindMajor(string universityGuid, int majorId)
        {
            return UniversitiesCollection.Find(u => u.GUID == universityGuid)?.SchoolMajors.Find(m => m.ID == majorId);
        }

        private List<StudyThing> DrawStudyThings(EnumGrade grade, int importantRate, int count)
        {
            var random = CatLib.App.Make<IFixedRandom>();
            var offered = StudyThings.FindAll(thing => grade >= thing.MinGrade && grade <= thing.MaxGrade);
            var drawn = new List<StudyThing>();
            while (drawn.Count < count && offered.Count > 0)
            {
                bool important = random.Range(0, 100) < importantRate;
                var pool = offered.FindAll(thing => thing.Important == important);
                var thing = (pool.Count > 0 ? pool : offered).GetRandomElement(random);
                drawn.Add(thing);
                offered.Remove(thing);
            }
            return drawn;
        }
    }
}
