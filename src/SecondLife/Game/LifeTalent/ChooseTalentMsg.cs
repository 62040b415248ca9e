using System.Collections.Generic;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 选择天赋消息
    /// What the talent chooser is opened with: the slot, the talents equipped and the one in this slot (null for
    /// none).
    /// </summary>
    public class ChooseTalentMsg
    {
        public ChooseTalentMsg(EnumTalent slot, Dictionary<EnumTalent, TalentData> loadedTalents, TalentData current)
        {
            Slot = slot;
            LoadedTalents = loadedTalents;
            Current = current;
        }

        public EnumTalent Slot { get; }

        public Dictionary<EnumTalent, TalentData> LoadedTalents { get; }

        public TalentData Current { get; }
    }
}
