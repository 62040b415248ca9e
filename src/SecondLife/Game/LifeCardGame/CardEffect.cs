/*
 * Holds one effect kind with its amount and turns it into the Chinese text shown on a card; the
 * match's ApplyEffects switches on the same Effect and reads Value.
 */
namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌效果项
    /// One thing a card does, and how much.
    /// </summary>
    public class CardEffect
    {
        public EnumCardEffect Effect;

        public int Value;

        public string GetDesc()
        {
            switch (Effect)
            {
                case EnumCardEffect.Damage:
                    return $"对对手造成{Value}点伤害";
                case EnumCardEffect.Heal:
                    return $"回复{Value}点生命";
                case EnumCardEffect.GainCoin:
                    return $"从银行获得{Value}枚金币";
                case EnumCardEffect.StealCoin:
                    return $"从对手处夺取{Value}枚金币";
                case EnumCardEffect.Prestige:
                    return $"获得{Value}点声望";
                case EnumCardEffect.DrawCard:
                    return $"抽{Value}张牌";
                // Any kind not named above falls here, Recycle among them; this text ignores
                // Value, which fits Recycle taking back a single card.
                default:
                    return "从弃牌堆取回最后一张牌";
            }
        }
    }
}
