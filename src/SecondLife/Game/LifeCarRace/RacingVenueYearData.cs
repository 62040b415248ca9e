using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeYearData;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Game.LifeCarRace
{
    /// <summary>
    /// 赛车场年度数据
    /// The race track this year: the prices of watching a race and of karting and the mood watching brings, one visit
    /// to the ticket window (to watch or to kart), whether the team recruits (it takes notice of a player who karted)
    /// and whether the player sat the team's exam.
    /// </summary>
    public class RacingVenueYearData : IYearData
    {
        public int WatchRaceFee;

        public int WatchRaceMood;

        public int PlayKartingFee;

        public bool FleetExamRateAccess;

        public bool HadFleetExam;

        public bool HadWatchRace;

        public bool HadPlayKarting;

        public void Init()
        {
            var venue = DatabaseSet.GetDatabase<CarRaceDatabase>().Venue;
            WatchRaceFee = venue.WatchRaceFee.RandomInRange(true);
            WatchRaceMood = venue.WatchRaceMood.RandomInRange(true);
            PlayKartingFee = venue.PlayKartingFee.RandomInRange(true);
            FleetExamRateAccess = CustomHelper.SatisfyProbility(venue.FleetRecruitRate);
        }

        /// <summary>True while the ticket window has not been visited this year.</summary>
        public bool CanShowTicketWindowDialog()
        {
            return !HadWatchRace && !HadPlayKarting;
        }

        public void RecordGoWatchRace()
        {
            HadWatchRace = true;
            Save("WatchRace");
        }

        /// <summary>The player karted this year: the team takes notice and opens its exam to them.</summary>
        public void RecordPlayKarting()
        {
            HadPlayKarting = true;
            FleetExamRateAccess = true;
            Save("PlayKarting");
        }

        public void RecoreHadFleetExam()
        {
            HadFleetExam = true;
            Save("FleetExam");
        }

        private static void Save(string reason)
        {
            var player = LifePlayer.SelfPlayer;
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventCarRace>(player.ID);
            player.carRaceCore.FillEvent(ev, player, "Venue." + reason);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
