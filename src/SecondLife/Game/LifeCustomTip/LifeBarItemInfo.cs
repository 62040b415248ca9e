using System.Collections.Generic;
using SecondLife.Game.LifeBar;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 酒水详情
    /// The drink just had (the List shown with: the BarDrinks and the degrees of the glass): its name, text, tags and
    /// strength.
    /// </summary>
    public class LifeBarItemInfo : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var param = (List<object>)userData;
            var drink = (BarDrinks)param[0];
            AddText("Name", drink.Name);
            AddText("Desc", drink.Desc);
            AddText("Tags", string.Join(" ", drink.TagContent));
            AddText("Degree", string.Format(CoreMain.Loc.GS("[Bar.DegreeFormat]"), (int)param[1]));
        }
    }
}
