using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 劳动改造
    /// A labour of the prison: its name, what it is, how hard (1 to 3, the card's look), its picture, the points it
    /// earns, what it brings when done well, and its chance of success from x to y percent.
    /// </summary>
    public class Labourreform
    {
        public string Guid;

        public string Name;

        public string Description;

        public int Difficuty;

        public AssetReferenceSprite Icon;

        public int Score;

        public List<LifeResult> SuccessResults = new List<LifeResult>();

        public UnityEngine.Vector2Int SuccessRate;
    }
}
