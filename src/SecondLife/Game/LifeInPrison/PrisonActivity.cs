using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 监狱活动
    /// An activity of the prison's playground or a class of its multimedia room: its name, picture, the texts of how
    /// it went (a class's may take the lesson as {0}), a class's lessons, and what it brings.
    /// </summary>
    public class PrisonActivity
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public List<string> Descriptions = new List<string>();

        /// <summary>The lessons a class of the multimedia room may teach.</summary>
        public List<string> Lessons = new List<string>();

        public List<LifeResult> SuccessResults = new List<LifeResult>();
    }
}
