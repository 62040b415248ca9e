using System;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌游戏事件参数
    /// What a card table event carries, in the order its raiser put it.
    /// </summary>
    public class CardGameEventArgs : EventArgs
    {
        public object[] EventArgs { get; }

        public CardGameEventArgs(object[] args)
        {
            EventArgs = args;
        }
    }
}
