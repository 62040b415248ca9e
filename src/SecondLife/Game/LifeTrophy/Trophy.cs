using System;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeTrophy
{
    /// <summary>
    /// 奖杯
    /// A trophy a finished life wins when the self player's property (a Constant.Property name, or Children for the
    /// number of children) reached MinValue; trophies sort by Rank, the finest first.
    /// </summary>
    public class Trophy : IComparable<Trophy>
    {
        /// <summary>The property name that counts the children.</summary>
        public const string ChildrenProperty = "Children";

        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public int Rank;

        public string Property;

        public long MinValue;

        /// <summary>True when the player's life wins the trophy.</summary>
        public bool IsEarnedBy(LifePlayer player)
        {
            long value = Property == ChildrenProperty ? player.Children.Count
                : Property == Constant.Property.Money ? player.Money.Value
                : player.GetIntField(Property).Value;
            return value >= MinValue;
        }

        public int CompareTo(Trophy other)
        {
            return Rank.CompareTo(other.Rank);
        }
    }
}
