using System.Collections.Generic;
using SecondLife.API;
using UnityEngine;

namespace SecondLife.Game.LifeRealtionship
{
    /// <summary>
    /// 互动描述
    /// A text of an everyday interaction ({0} the other's appellation, {1} him or her) for people of some
    /// appellations and ages, and what it changes.
    /// </summary>
    public class RelationshipActionDescription
    {
        public string Message;

        /// <summary>The appellations of the other it is for; all when empty.</summary>
        public List<EnumAppellation> Appellations = new List<EnumAppellation>();

        /// <summary>The self player's ages it is for.</summary>
        public Vector2Int SelfAgeRange = new Vector2Int(0, 150);

        public List<RelationshipActionResult> Results = new List<RelationshipActionResult>();
    }
}
