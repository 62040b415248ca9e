using System.Collections.Generic;
using SecondLife.Game.LifeAssets;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 汽车表
    /// The car producers and their cars (Data/CarDatabase.json).
    /// </summary>
    public class CarDatabase
    {
        public List<CarProducer> CarProducers = new List<CarProducer>();

        /// <summary>The car of the GUID and its producer; nulls for none.</summary>
        public (Car, CarProducer) FindCar(string guid)
        {
            foreach (var producer in CarProducers)
            {
                var car = producer.Cars.Find(o => o.GUID == guid);
                if (car != null)
                {
                    return (car, producer);
                }
            }
            return (null, null);
        }

        public string GetCarTypeName(EnumCarType type)
        {
            return CoreMain.Loc.GS("[EnumCarType." + type + "]");
        }
    }
}
