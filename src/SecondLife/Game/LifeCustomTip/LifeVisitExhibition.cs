using System.Collections.Generic;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 参观会展
    /// The visit to an exhibition (the KeyValuePair shown with: the exhibition's title and what the player took from it).
    /// </summary>
    public class LifeVisitExhibition : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var visit = (KeyValuePair<string, string>)userData;
            AddText("Title", visit.Key);
            AddText("Feedback", visit.Value);
        }
    }
}
