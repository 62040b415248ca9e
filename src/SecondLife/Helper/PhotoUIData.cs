using System;
using SecondLife.Game.LifeDeathReview;
using UnityEngine;

namespace SecondLife.Helper
{
    /// <summary>
    /// 照片数据
    /// A review photo as the death review shows it: its file name (order#moment#age#word#word), the moment, and the
    /// picture. Photos sort in the order they were taken.
    /// </summary>
    public class PhotoUIData : IComparable<PhotoUIData>
    {
        public PhotoUIData(string fileName, Texture2D photo)
        {
            FileName = fileName;
            var parts = fileName.Split(PhotoHelper.FileNameSeparator);
            DeathReviewPoint = parts.Length > 1 && Enum.TryParse(parts[1], out EnumDeathReviewPoint point) ? point : EnumDeathReviewPoint.None;
            Icon = Sprite.Create(photo, new Rect(0, 0, photo.width, photo.height), new Vector2(0.5f, 0.5f));
        }

        public string FileName { get; }

        public EnumDeathReviewPoint DeathReviewPoint { get; }

        public Sprite Icon { get; }

        public int CompareTo(PhotoUIData other)
        {
            return string.CompareOrdinal(FileName, other?.FileName);
        }
    }
}
