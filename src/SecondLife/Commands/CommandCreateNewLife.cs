/*
 * Starts a new world in the repository and fills it with a new life: one Life and three LifePlayer
 * instances (father, mother and the newborn self). RollPlayer builds each player's creation event
 * with rolled attributes, and Init applies it. Handle returns the life's event and the three
 * player events. Life.CurrentLife is read for the tombstone styles before it and
 * LifePlayer.SelfPlayer are replaced by the new pair.
 */
using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRegion;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Commands
{
    /// <summary>
    /// 新人生命令
    /// Starts a new world in the store and a new life in it: a newborn self player and the parents, named from the
    /// name table, with rolled attributes and living in a city drawn from the city table, where the self player is
    /// born; they become Life.CurrentLife and LifePlayer.SelfPlayer. The tombstone styles of the last life are kept.
    /// </summary>
    public class CommandCreateNewLife : ICommand
    {
        public List<IEvent> Handle()
        {
            var repository = (Repository)App.Make<IRepository>();
            var random = App.Make<IFixedRandom>();
            // The world is created before any instance, and before CurrentWorldID is read below to
            // be stored as the life's CurrentWeekOrder.
            repository.CreateWorld();
            var names = DatabaseSet.GetDatabase<NameDatabase>();
            var city = DatabaseSet.GetDatabase<CityDatabase>().GetRandomCity();

            var life = repository.CreateInstance<Life>();
            var father = repository.CreateInstance<LifePlayer>();
            var mother = repository.CreateInstance<LifePlayer>();
            var self = repository.CreateInstance<LifePlayer>();
            // The father and the self share this family name; the mother draws her own last name.
            string familyName = names.GetRandomLastName();

            var fatherEvent = RollPlayer(random, city, father, EnumAppellation.Father, EnumGender.Male, familyName, names.GetRandomMaleName(), random.Range(22, 40, true));
            // All three instances exist before any event is rolled, so each event can name the
            // others' IDs.
            fatherEvent.LoverID = mother.ID;
            var motherEvent = RollPlayer(random, city, mother, EnumAppellation.Mother, EnumGender.Female, names.GetRandomLastName(), names.GetRandomFemaleName(), random.Range(20, 38, true));
            motherEvent.LoverID = father.ID;
            // Range(0, 2) returning 0 gives a boy; any other result gives a girl.
            var gender = random.Range(0, 2) == 0 ? EnumGender.Male : EnumGender.Female;
            var selfEvent = RollPlayer(random, city, self, EnumAppellation.Self, gender, familyName,
                gender == EnumGender.Male ? names.GetRandomMaleName() : names.GetRandomFemaleName(), 0);
            // The rolled cash is overridden, so the newborn starts with no money.
            selfEvent.Money = 0;
            selfEvent.FatherID = father.ID;
            selfEvent.MotherID = mother.ID;
            // Init runs only after the lover and parent IDs are set on the events.
            father.Init(fatherEvent);
            mother.Init(motherEvent);
            self.Init(selfEvent);

            life.PlayerID = self.ID;
            life.CurrentWeekOrder = ((SQLLiteEventStore)App.Make<IEventStore>()).CurrentWorldID;
            // At this point CurrentLife is still the previous life, so its tombstone choice and
            // unlocked list can carry over. The list is copied, so the old and new lives do not
            // share it.
            if (Life.CurrentLife != null)
            {
                life.TombstonePanelIdx = Life.CurrentLife.TombstonePanelIdx;
                life.UnlockTombstonePanelIdx = new List<int>(Life.CurrentLife.UnlockTombstonePanelIdx);
            }
            life.RollDepositRate(random);
            var lifeEvent = WingjoyEventsFactory.CreateEvent<EventNewLife>(life.ID);
            lifeEvent.FillData(self.ID, life.DepositRate);

            // These statics are replaced only after everything that reads the old life has run.
            Life.CurrentLife = life;
            LifePlayer.SelfPlayer = self;
            return new List<IEvent> { lifeEvent, fatherEvent, motherEvent, selfEvent };
        }

        /// <summary>The creation event of a player of the city with rolled attributes, cash and favorability.</summary>
        private static EventPlayerInit RollPlayer(IFixedRandom random, LifeCityDefinition city, LifePlayer player, EnumAppellation appellation, EnumGender gender,
            string lastName, string firstName, int age)
        {
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerInit>(player.ID);
            ev.Appellation = appellation;
            ev.Gender = gender;
            ev.LastName = lastName;
            ev.FirstName = firstName;
            ev.Age = age;
            ev.Health = random.Range(60, 100, true);
            ev.Mood = random.Range(60, 100, true);
            ev.IQ = random.Range(20, 100, true);
            ev.EQ = random.Range(20, 100, true);
            ev.Looks = random.Range(20, 100, true);
            ev.Virtue = random.Range(40, 80, true);
            ev.Favorability = random.Range(60, 100, true);
            // The cash is rolled in thousands, as a long: a roll of 57 gives 57,000.
            ev.Money = random.Range(10, 200, true) * 1000L;
            ev.Region = city.Region;
            ev.CityName = city.Name;
            return ev;
        }
    }
}
