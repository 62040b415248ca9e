using System.Collections.Generic;
using SecondLife.Helper;

namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 死亡回顾数据库
    /// The words under each moment's photo in the death review (table Data/DeathReviewDatabase.json): a format
    /// filled with the age the photo was taken at ({0}) and the two words about the moment ({1}, {2}).
    /// </summary>
    public class DeathReviewDatabase
    {
        public Dictionary<EnumDeathReviewPoint, string> PointDescs = new Dictionary<EnumDeathReviewPoint, string>();

        /// <summary>The words under the review photo of this file name (order#moment#age#word#word).</summary>
        public string ParseFileName(string fileName, EnumDeathReviewPoint point)
        {
            var parts = fileName.Split(PhotoHelper.FileNameSeparator);
            string age = parts.Length > 2 ? parts[2] : string.Empty;
            string param1 = parts.Length > 3 ? parts[3] : string.Empty;
            string param2 = parts.Length > 4 ? parts[4] : string.Empty;
            return string.Format(PointDescs.TryGetValue(point, out var desc) ? desc : PointDescs[EnumDeathReviewPoint.None], age, param1, param2);
        }
    }
}
