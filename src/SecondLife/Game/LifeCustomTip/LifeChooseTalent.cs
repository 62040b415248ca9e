using CatLib;
using SecondLife.Game.LifeTalent;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 选择天赋提示
    /// The chooser of a star-map slot (a ChooseTalentMsg): one button per held talent of the slot's kind, which
    /// equips it, and, when the slot holds one, a button that takes it off.
    /// </summary>
    public class LifeChooseTalent : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var msg = (ChooseTalentMsg)userData;
            var center = App.Make<TalentCenter>();
            AddText("Title", "选择天赋");
            var talents = center.GetTalentsData(msg.Slot == EnumTalent.StarBody).FindAll(t => TalentCenter.SlotOf(t) == msg.Slot);
            for (int i = 0; i < talents.Count; i++)
            {
                var talent = talents[i];
                bool equipped = msg.Current != null && msg.Current.TalentGuid == talent.TalentGuid;
                var label = $"{talent.GetBaseTalentConfig().Name} {talent.FactLv}级{(equipped ? "（已装备）" : "")}";
                AddButton("Talent" + i, label, () =>
                {
                    center.LoadTalent(msg.Slot, talent);
                    Close();
                }).interactable = !equipped;
            }
            if (msg.Current != null)
            {
                AddButton("Unload", "卸下", () =>
                {
                    center.LoadTalent(msg.Slot, null);
                    Close();
                });
            }
        }
    }
}
