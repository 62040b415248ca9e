using System.Collections.Generic;
using System.Linq;
using SecondLife.Data;
using SecondLife.Model3D;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 模型表情表
    /// The emotions the people's models show, one for each gender and emotion (Data/ModelEmotionDatabase.json).
    /// </summary>
    public class ModelEmotionDatabase
    {
        public List<ModelEmotionConfig> Tables = new List<ModelEmotionConfig>();

        /// <summary>The emotion as the player's model shows it.</summary>
        public ModelEmotionConfig GetEmotionConfig(LifePlayer player, EnumModelEmotionType type)
        {
            return Tables.First(config => config.Gender == player.Gender && config.EmotionType == type);
        }

        /// <summary>How the emotion of this GUID is shown.</summary>
        public EnumModelEmotionUse GetUse(string guid)
        {
            return Tables.First(config => config.GUID == guid).Use;
        }
    }
}
