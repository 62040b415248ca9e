using System.Collections.Generic;

namespace SecondLife.Game.LifeBar
{
    /// <summary>
    /// 酒水
    /// A drink of the bar: its taste words (the tags that match a drinker's liking) and the lines that tell of a
    /// stranger drinking it ({0} is he or she).
    /// </summary>
    public class BarDrinks : BarItem
    {
        public List<string> TagContent = new List<string>();

        public List<string> Content = new List<string>();
    }
}
