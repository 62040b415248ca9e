using System.Collections.Generic;
using SecondLife.API;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeQuestion
{
    /// <summary>
    /// 题目
    /// A question of the question table: its subject, its text (and picture, for the driving theory), and its answers,
    /// the right one first.
    /// </summary>
    public class Question
    {
        public EnumSubject Subject;

        public string Content;

        public AssetReferenceSprite Icon;

        public List<string> Answer = new List<string>();
    }
}
