using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Game.LifeCustomTip;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 待确认地点
    /// The place of the schedule board the star stands on while its orders wait for a choice, kept as a behaviour of
    /// the year so that the choice comes back when the star career is opened again.
    /// </summary>
    public static class ConfirmPlaceData
    {
        private const string Key = "StarConfirmPlace";

        /// <summary>Keeps the place and the orders drawn there (none for a place without orders).</summary>
        public static void Spawn(EnumSchedulePlace place, List<StarOrder> orders)
        {
            Life.CurrentLife.TriggerBehavior(Key, JsonConvert.SerializeObject(new Pending { Place = place, Orders = orders }));
        }

        /// <summary>True when a place waits for its choice.</summary>
        public static bool Check()
        {
            return Life.CurrentLife.GetTriggerBehaviorUserData(Key) is string;
        }

        /// <summary>Shows the waiting place's orders again and waits until they are closed; the place is then done.</summary>
        public static async UniTask Show()
        {
            var pending = JsonConvert.DeserializeObject<Pending>((string)Life.CurrentLife.GetTriggerBehaviorUserData(Key));
            if (pending.Orders != null && pending.Orders.Count > 0)
            {
                var closed = new UniTaskCompletionSource();
                CustomTipFactory.Show<LifeStarOrder>(new List<object> { pending.Orders, pending.Place }, () => closed.TrySetResult());
                await closed.Task;
            }
            Clear();
        }

        public static void Clear()
        {
            Life.CurrentLife.ClearTirggerBehavior(Key);
        }

        private class Pending
        {
            public EnumSchedulePlace Place;

            public List<StarOrder> Orders;
        }
    }
}
