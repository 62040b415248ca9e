using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 宠物事件
    /// Something done with a pet of the player (Action: bought, fed, groomed, cured …), and the money it cost.
    /// </summary>
    public class EventPet : IEvent
    {
        public int AggregateID { get; set; }

        public string Action { get; set; }

        public int PetId { get; set; }

        public long Money { get; set; }

        public void FillData(string action, int petId, long money)
        {
            Action = action;
            PetId = petId;
            Money = money;
        }
    }
}
