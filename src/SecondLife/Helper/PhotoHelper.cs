using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace SecondLife.Helper
{
    /// <summary>
    /// 照片助手
    /// ID photos of the self player, and the review photos of this life kept on disk for the death review.
    /// </summary>
    public class PhotoHelper
    {
        /// <summary>Raised with a ReviewUserData as sender when a moment of the life should be photographed for the death review.</summary>
        public const string TakeDeathReviewPhotoEvent = "PhotoHelper.TakeDeathReviewPhotoEvent";

        private const int IDPhotoWidth = 413;

        private const int IDPhotoHeight = 579;

        private readonly List<Texture2D> m_ReviewPhotos = new List<Texture2D>();

        /// <summary>The folder of the review photos: Application.persistentDataPath/ReviewPhotos.</summary>
        private static string ReviewPhotoFolder => Path.Combine(Application.persistentDataPath, "ReviewPhotos");

        /// <summary>
        /// An ID photo of the self player in the pose of this type. The model camera draws nothing here, so the photo
        /// is a blank texture of the ID photo size, named IDPhoto_{type}.
        /// </summary>
        public UniTask<Texture2D> GetIDPhoto(EnumIDPhotoType type)
        {
            var photo = new Texture2D(IDPhotoWidth, IDPhotoHeight) { name = "IDPhoto_" + type };
            return UniTask.FromResult(photo);
        }

        /// <summary>Loads the review photos saved on disk (PNG files in name order), replacing those loaded before.</summary>
        public UniTask GetLocalReviewPhotos()
        {
            m_ReviewPhotos.Clear();
            if (!Directory.Exists(ReviewPhotoFolder))
            {
                return UniTask.CompletedTask;
            }
            var files = Directory.GetFiles(ReviewPhotoFolder, "*.png");
            System.Array.Sort(files);
            foreach (var file in files)
            {
                var bytes = File.ReadAllBytes(file);
                var photo = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                photo.LoadImage(bytes);
                m_ReviewPhotos.Add(photo);
            }
            return UniTask.CompletedTask;
        }
    }
}
