using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeFacial;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Helper
{
    /// <summary>
    /// 照片助手
    /// ID photos of the self player, photos of a person from their looks and clothes, and the review photos of this
    /// life kept on disk for the death review.
    /// </summary>
    public class PhotoHelper
    {
        /// <summary>Raised with a ReviewUserData as sender when a moment of the life should be photographed for the death review.</summary>
        public const string TakeDeathReviewPhotoEvent = "PhotoHelper.TakeDeathReviewPhotoEvent";

        /// <summary>The size of a review photo, as the death review shows it.</summary>
        public static readonly Vector2 DeathPreviewPhotoSize = new Vector2(280, 373);

        /// <summary>Parts of a review photo's file name: order, moment, age, then the two words about it.</summary>
        public const char FileNameSeparator = '#';

        private const int IDPhotoWidth = 413;

        private const int IDPhotoHeight = 579;

        private readonly Dictionary<EnumIDPhotoType, Texture2D> m_IDPhotos = new Dictionary<EnumIDPhotoType, Texture2D>();

        /// <summary>The review photos of the life in play, in the order they were taken.</summary>
        public List<PhotoUIData> ReviewPhotosCache { get; } = new List<PhotoUIData>();

        /// <summary>The folder of the review photos of the store's current world: Application.persistentDataPath/PhotoGraph/{world}.</summary>
        private static string ReviewPhotoFolder => Path.Combine(Application.persistentDataPath, "PhotoGraph",
            ((SQLLiteEventStore)App.Make<IEventStore>()).CurrentWorldID.ToString(CultureInfo.InvariantCulture));

        /// <summary>Photographs each moment of the death review raised from now on.</summary>
        public static void Register()
        {
            App.Make<IEventDispatcher>().AddListener(TakeDeathReviewPhotoEvent, (sender, args) => App.Make<PhotoHelper>().TakeDeathReviewPhoto((ReviewUserData)sender));
        }

        /// <summary>
        /// An ID photo of the self player in the pose of this type, kept until ReleaseCaches. The model camera draws
        /// nothing here, so the photo is a blank texture of the ID photo size, named IDPhoto_{type}.
        /// </summary>
        public UniTask<Texture2D> GetIDPhoto(EnumIDPhotoType type)
        {
            if (!m_IDPhotos.TryGetValue(type, out var photo))
            {
                m_IDPhotos[type] = photo = new Texture2D(IDPhotoWidth, IDPhotoHeight) { name = "IDPhoto_" + type };
            }
            return UniTask.FromResult(photo);
        }

        /// <summary>
        /// A photo of a person with these looks in these clothes, the size of the image it is for (a blank texture,
        /// named after the looks and the clothes, as the model camera draws nothing here).
        /// </summary>
        public UniTask<Texture2D> GetPhotoFromAvatarAndCloth(LifeAvatar avatar, LifePlayer.ClothData cloth, RawImage rawImage)
        {
            var size = rawImage.rectTransform.rect.size;
            var photo = new Texture2D(Math.Max(1, (int)size.x), Math.Max(1, (int)size.y))
            {
                name = $"Photo_{avatar.Gender}_{avatar.LifeStage}_{avatar.FaceID}_{avatar.HairID}_{avatar.HairTexID}_{cloth?.ModelIndex}_{cloth?.Version}",
            };
            return UniTask.FromResult(photo);
        }

        /// <summary>
        /// Takes the review photo of the moment: saved as a PNG in the world's photo folder, its name telling the
        /// order, the moment, the self player's age and the words about it, and added to ReviewPhotosCache.
        /// </summary>
        public void TakeDeathReviewPhoto(ReviewUserData data)
        {
            Directory.CreateDirectory(ReviewPhotoFolder);
            int order = Directory.GetFiles(ReviewPhotoFolder, "*.png").Length;
            string fileName = string.Join(FileNameSeparator.ToString(), order.ToString("D4", CultureInfo.InvariantCulture), data.DeathReviewPoint,
                LifePlayer.SelfPlayer?.Age.Value ?? 0, data.Param1, data.Param2);
            var photo = new Texture2D((int)DeathPreviewPhotoSize.x, (int)DeathPreviewPhotoSize.y) { name = fileName };
            File.WriteAllBytes(Path.Combine(ReviewPhotoFolder, fileName + ".png"), photo.EncodeToPNG());
            ReviewPhotosCache.Add(new PhotoUIData(fileName, photo));
        }

        /// <summary>Loads the review photos of the store's current world saved on disk, in the order taken, replacing those loaded before.</summary>
        public UniTask GetLocalReviewPhotos()
        {
            ReviewPhotosCache.Clear();
            if (!Directory.Exists(ReviewPhotoFolder))
            {
                return UniTask.CompletedTask;
            }
            foreach (var file in Directory.GetFiles(ReviewPhotoFolder, "*.png").OrderBy(f => f, StringComparer.Ordinal))
            {
                var photo = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
                photo.LoadImage(File.ReadAllBytes(file));
                ReviewPhotosCache.Add(new PhotoUIData(photo.name, photo));
            }
            return UniTask.CompletedTask;
        }

        /// <summary>Forgets the photos loaded or made (ID photos and review photos), as before another life is taken up.</summary>
        public void ReleaseCaches()
        {
            m_IDPhotos.Clear();
            ReviewPhotosCache.Clear();
        }
    }
}
