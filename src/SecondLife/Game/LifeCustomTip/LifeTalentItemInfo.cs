using SecondLife.Game.LifeTalent;
using SecondLife.Helper;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 天赋详情提示
    /// A held talent (the TalentData shown with): its name, level, words of praise, text and the effect of its level.
    /// </summary>
    public class LifeTalentItemInfo : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var talent = (TalentData)userData;
            var config = talent.GetBaseTalentConfig();
            AddText("Name", config.Name);
            AddText("Lv", $"{talent.FactLv}/{config.MaxLv}级");
            AddText("NiceWord", config.NiceWord);
            AddText("Desc", config.Desc);
            AddText("Effect", talent.IsBigTalent() ? talent.GetCurLvDesc() : talent.GetSmallLvDesc(talent.FactLv));
        }
    }
}
