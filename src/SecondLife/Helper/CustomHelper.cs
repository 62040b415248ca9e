using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeAssets;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace SecondLife.Helper
{
    /// <summary>
    /// 通用助手
    /// What the panels of every feature share: buttons that play their sound, money text, randoms drawn from the
    /// world's fixed random, asset loads tied to their owner, input checks, the life event dispatcher.
    /// </summary>
    public static class CustomHelper
    {
        private const decimal TenThousand = 10000m;

        private const decimal HundredMillion = 100000000m;

        private const string TenThousandUnit = "万";

        private const string HundredMillionUnit = "亿";

        private const string ChineseDigits = "零一二三四五六七八九";

        /// <summary>The Chinese units of the ones, tens, hundreds and thousands.</summary>
        private static readonly string[] s_ChineseUnits = { "", "十", "百", "千" };

        /// <summary>The earth's radius in metres, as GetDistance takes it.</summary>
        private const double EarthRadius = 6378137;

        /// <summary>The assets loaded for each owner, released together by ClearAssetsInPlace.</summary>
        private static readonly Dictionary<object, List<AsyncOperationHandle>> s_OwnedAssets =
            new Dictionary<object, List<AsyncOperationHandle>>();

        /// <summary>
        /// 调试关闭
        /// True in the game as players have it: the rules hold (age limits, once-a-year limits, chances). A debug
        /// build turns it off to skip them.
        /// </summary>
        public static bool DebugClose { get; private set; } = true;

        /// <summary>Turns the debug state over: the rules skipped, or held again.</summary>
        public static void ToggleDebugState()
        {
            DebugClose = !DebugClose;
        }

        /// <summary>The value kept within min..max.</summary>
        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }

        /// <summary>The scene's bridge object: 3D and effect roots, coroutines.</summary>
        public static MonoBridge MonoBridge => App.Make<MonoBridge>();

        private static AudioManager Audio => App.Make<AudioManager>();

        private static IEventDispatcher Dispatcher => App.Make<IEventDispatcher>();

        #region Money

        /// <summary>The text without its rich-text colour tags.</summary>
        public static string RemoveTextColor(this string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "</?color[^>]*>", string.Empty);
        }

        /// <summary>
        /// 金钱格式
        /// Money as the panels show it: below 10 000 the number itself (at most two decimals), from 10 000 in 万 and
        /// from 100 000 000 in 亿 with at most two decimals. Decimals are cut, never rounded up: 15 999 is 1.59万.
        /// </summary>
        public static string MoneyFormat<T>(this T money)
        {
            decimal value = Convert.ToDecimal(money, CultureInfo.InvariantCulture);
            decimal size = Math.Abs(value);
            if (size >= HundredMillion)
            {
                return TwoDecimals(value / HundredMillion) + HundredMillionUnit;
            }
            if (size >= TenThousand)
            {
                return TwoDecimals(value / TenThousand) + TenThousandUnit;
            }
            return TwoDecimals(value);
        }

        /// <summary>A time in milliseconds as minutes, seconds and milliseconds: 83456 is 01:23.456.</summary>
        public static string GetTimeDisplay(int milliseconds)
        {
            return string.Format("{0:00}:{1:00}.{2:000}", milliseconds / 60000, milliseconds / 1000 % 60, milliseconds % 1000);
        }

        private static string TwoDecimals(decimal value)
        {
            return (Math.Truncate(value * 100) / 100).ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>The nearest whole number; halves go away from zero (25.5 gives 26).</summary>
        public static int Round(this float value)
        {
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// A change of a stock or fund price or rate, with two decimals: a rise has a plus sign (+1.50), a fall its
        /// minus sign (-0.25), no change neither (0.00).
        /// </summary>
        public static string ConvertToStockNumFormat(double num)
        {
            string text = num.ToString("0.00", CultureInfo.InvariantCulture);
            return num > 0 ? "+" + text : text;
        }

        #endregion

        #region Numbers

        /// <summary>
        /// 阿拉伯数字转中文
        /// A number from 0 to 9999 in Chinese numerals, as counts and ordinals read (第三天, 共十二级): 0 is 零,
        /// 10 to 19 begin with 十 alone (十五), zeros inside are one 零 (一千零一) and zeros at the end are not
        /// read (一百一十).
        /// </summary>
        public static string ArabToChinese(this int number)
        {
            if (number == 0)
            {
                return ChineseDigits[0].ToString();
            }
            string digits = number.ToString(CultureInfo.InvariantCulture);
            var text = new StringBuilder();
            bool zeroBefore = false;
            for (int i = 0; i < digits.Length; i++)
            {
                int digit = digits[i] - '0';
                int unit = digits.Length - 1 - i;
                if (digit == 0)
                {
                    zeroBefore = true;
                    continue;
                }
                if (zeroBefore)
                {
                    text.Append(ChineseDigits[0]);
                    zeroBefore = false;
                }
                if (digit != 1 || unit != 1 || i != 0)
                {
                    text.Append(ChineseDigits[digit]);
                }
                text.Append(s_ChineseUnits[unit]);
            }
            return text.ToString();
        }

        /// <summary>The letter of an answer option by its index: 0 is A, 1 is B, and so on.</summary>
        public static string GetEnlishStrByIndex(int index)
        {
            return ((char)('A' + index)).ToString();
        }

        /// <summary>The region's name (东部沿海 …).</summary>
        public static string GetRegionDesc(this EnumRegion region)
        {
            return CoreMain.Loc.GS("[EnumRegion." + region + "]");
        }

        /// <summary>The value kept within min and max.</summary>
        public static int ValueLimit(int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>A value of the enum drawn from the world's random.</summary>
        public static T RandomEnum<T>() where T : Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            return values.GetRandomElement();
        }

        /// <summary>count of the question's answers in a random order: the right one (the first) and wrong ones drawn from the rest.</summary>
        public static List<string> GetRandomAnswers(List<string> answers, int count)
        {
            var drawn = answers.Skip(1).ToList().GetRandomSpecificNumElement(count - 1);
            drawn.Insert(App.Make<IFixedRandom>().Range(0, drawn.Count, true), answers[0]);
            return drawn;
        }

        /// <summary>The subject's name: science is the combined subject (综合) after primary school.</summary>
        public static string GetSubjectChineseStr(EnumSubject subject)
        {
            switch (subject)
            {
                case EnumSubject.Chinese:
                    return Constant.LocStr.Chinese;
                case EnumSubject.Math:
                    return Constant.LocStr.Math;
                case EnumSubject.English:
                    return Constant.LocStr.English;
                case EnumSubject.Science:
                    return LifePlayer.SelfPlayer.SchoolHistory.Count > 1 ? Constant.LocStr.Comprehensive : Constant.LocStr.Science;
                default:
                    return CoreMain.Loc.GS("[UniversityActivity.UniversityTitle" + (subject == EnumSubject.Major ? "Main" : subject == EnumSubject.Elective ? "Choose" : "Normal") + "]");
            }
        }

        /// <summary>How the self player is dressed on the student card: the school uniform, own clothes at university.</summary>
        public static EnumIDPhotoType GetStudentPhotoType()
        {
            return LifePlayer.SelfPlayer.CurrentGrade >= EnumGrade.University1 ? EnumIDPhotoType.Idle : EnumIDPhotoType.SchoolUniform;
        }

        /// <summary>
        /// The distance in metres between two places on the earth, given by latitude and longitude in degrees
        /// (a city's LatitudeLongitudea x and y), along the earth's surface.
        /// </summary>
        public static double GetDistance(double lat1, double lng1, double lat2, double lng2)
        {
            double radLat1 = lat1 * Math.PI / 180;
            double radLat2 = lat2 * Math.PI / 180;
            double latDiff = radLat1 - radLat2;
            double lngDiff = (lng1 - lng2) * Math.PI / 180;
            double h = Math.Pow(Math.Sin(latDiff / 2), 2)
                       + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(lngDiff / 2), 2);
            return 2 * Math.Asin(Math.Sqrt(h)) * EarthRadius;
        }

        #endregion

        #region Players

        /// <summary>
        /// The third-person word for the gender: 他 for a man, 她 for a woman; isOpposite gives the word for the other
        /// gender, the partner of a couple (the wedding vow speaks to one of them about the other).
        /// </summary>
        public static string GetThirdStr(this EnumGender gender, bool isOpposite = false)
        {
            bool male = gender == EnumGender.Male;
            return CoreMain.Loc.GS(male != isOpposite ? "[CustomHelper.He]" : "[CustomHelper.She]");
        }

        /// <summary>The word of the gender: 男 or 女 (性别：男, 小女孩).</summary>
        public static string GetGenderStr(EnumGender gender)
        {
            return CoreMain.Loc.GS(gender == EnumGender.Male ? "[CustomHelper.Male]" : "[CustomHelper.Female]");
        }

        /// <summary>
        /// The guests of a treat that cost cost in all: each likes the self player the more the more was spent on each
        /// head (1 more for each InviteCostPerFavor, InviteFavorMax at most, at least 1), saved.
        /// </summary>
        public static void InviteResult(this List<LifePlayer> guests, long cost)
        {
            if (guests.Count == 0)
            {
                return;
            }
            int favor = (int)Math.Clamp(cost / (guests.Count + 1) / InviteCostPerFavor, 1, InviteFavorMax);
            foreach (var guest in guests)
            {
                LifeEventHelper.ModifyPropertyValueEvent(guest, "Favorability", 1, favor);
            }
        }

        /// <summary>The money a treat costs a head for each point a guest's favorability rises, and the most it rises.</summary>
        public const int InviteCostPerFavor = 20;

        public const int InviteFavorMax = 10;

        /// <summary>How one is spoken to with respect after the gender: 先生 or 女士 (the wedding's officiant).</summary>
        public static string GetGenderResoectDesc(this EnumGender gender)
        {
            return CoreMain.Loc.GS(gender == EnumGender.Male ? "[CustomHelper.Mr]" : "[CustomHelper.Ms]");
        }

        /// <summary>The word of the appellation (儿子, 女儿, 朋友 …).</summary>
        public static string GetDescribe(EnumAppellation appellation)
        {
            return CoreMain.Loc.GS("[Appellation." + appellation + "]");
        }

        /// <summary>Orders the players in place by their appellation, in the order EnumAppellation lists them; equals keep their order.</summary>
        public static void OrderByAppellation(List<LifePlayer> players)
        {
            var ordered = players.OrderBy(p => p.Appellation).ToList();
            players.Clear();
            players.AddRange(ordered);
        }

        /// <summary>
        /// 多愁善感: a heart-to-heart moves a sentimental player; with the talent's chance the self player's mood
        /// changes by the talent's mood change (nothing without the talent).
        /// </summary>
        public static void DouChouShanGanEvent()
        {
            var talent = Life.CurrentLife.TalentValue.SpecialDouChouShanGan;
            if (talent.Probability > 0 && SatisfyProbility(talent.Probability))
            {
                LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, nameof(LifePlayer.Mood), talent.MoodValue, talent.MoodValue);
            }
        }

        /// <summary>有效交道: the chance (in percent) that one's kin go along with one, raised by the talent's percent, at most 100.</summary>
        public static double YouXiaoJiaoDaoPossibility(double possibility)
        {
            return Math.Min(100, possibility * (1 + Life.CurrentLife.TalentValue.SpecialYouXiaoJiaoDao.AddPercent / 100d));
        }

        /// <summary>The first player of the life that matches, the dead ones too; null when none does.</summary>
        public static LifePlayer FindPlayer(Func<LifePlayer, bool> match)
        {
            return ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>().FirstOrDefault(match);
        }

        #endregion

        #region Buttons

        /// <summary>
        /// A click plays the common click sound (unless needFirstAudio is false, for a button whose action plays
        /// its own), then runs the action. The listener is added to those the button has.
        /// </summary>
        public static void AddListenerWithAudio(this Button button, Action action, bool needFirstAudio = true)
        {
            button.onClick.AddListener(() =>
            {
                if (needFirstAudio)
                {
                    Audio.Play(EnumSfxAudio.SFX_Common_Click);
                }
                action?.Invoke();
            });
        }

        /// <summary>Switching the toggle on plays the common click sound, then runs the action.</summary>
        public static void AddTogListenerWithAudio(this Toggle toggle, Action action)
        {
            toggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    Audio.Play(EnumSfxAudio.SFX_Common_Click);
                    action?.Invoke();
                }
            });
        }

        /// <summary>A click plays the given sound, then runs the action.</summary>
        public static void AddBtnListenerWithAudio(this Button button, Action action,
            EnumSfxAudio sfx = EnumSfxAudio.AudioDefaultButtonClick)
        {
            button.onClick.AddListener(() =>
            {
                Audio.Play(sfx);
                action?.Invoke();
            });
        }

        /// <summary>A menu button of the top bar: a click plays the open sound, then runs the action.</summary>
        public static void AddMenuListenerWithAudio(Button button, Action action)
        {
            button.onClick.AddListener(() =>
            {
                Audio.Play(EnumSfxAudio.Sfx_OpenUI);
                action?.Invoke();
            });
        }

        /// <summary>
        /// A return button: a click plays the return sound, fades the panel out when one is given, and then runs
        /// the action (which closes the panel or goes back a page).
        /// </summary>
        public static void AddReturnListenerWithAudio(this Button button, Action action, GameObject panel = null)
        {
            button.onClick.AddListener(async () =>
            {
                Audio.Play(EnumSfxAudio.Back);
                if (panel != null)
                {
                    await panel.HideFade();
                }
                action?.Invoke();
            });
        }

        /// <summary>
        /// A button that opens another panel over this one: a click plays sfx, runs beforeHide (such as hiding the
        /// 3D model), fades this panel out when one is given, and then runs the action, which opens the other.
        /// </summary>
        public static void AddOpenPanelButtonListener(this Button button, Action action, GameObject panel = null,
            EnumSfxAudio sfx = EnumSfxAudio.SfxUiOpenPanel, Action beforeHide = null)
        {
            button.onClick.AddListener(async () =>
            {
                Audio.Play(sfx);
                beforeHide?.Invoke();
                if (panel != null)
                {
                    await panel.HideFade();
                }
                action?.Invoke();
            });
        }

        /// <summary>Shows or hides the button, and lets it take clicks or not.</summary>
        public static void SetButtonState(this Button button, bool active, bool interactable = true)
        {
            button.gameObject.SetActive(active);
            button.interactable = interactable;
        }

        /// <summary>
        /// Lets the button of an activity take clicks when the self player's present city offers one of its
        /// activities (an activity of no list is offered everywhere), or when the city check is skipped. Returns
        /// whether it can be entered and whether the city really offers it.
        /// </summary>
        public static (bool, bool) SetActivityButtonState(this Button button, List<EnumActivitiesType> activities,
            bool skipCityCheck = false)
        {
            var cityActivities = LifePlayer.SelfPlayer.CurrentCityDefinition.AviliableActivities;
            bool inCity = activities == null || activities.Exists(cityActivities.Contains);
            bool canEnter = skipCityCheck || inCity;
            button.interactable = canEnter;
            return (canEnter, inCity);
        }

        #endregion

        #region Children and assets

        /// <summary>Destroys the children, but those named in keepNames; they leave the parent at once.</summary>
        public static void ClearChilds(this Transform parent, List<string> keepNames = null)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                var child = parent.GetChild(i);
                if (keepNames != null && keepNames.Contains(child.name))
                {
                    continue;
                }
                child.SetParent(null, false);
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Loads the sprite and puts it on the image (when given), sized to size: a size with a 0 side takes that
        /// side from the sprite's proportions. callback then gets the sprite. An owner (the panel, usually) keeps
        /// the load until ClearAssetsInPlace(owner). A cancelled token ends the load without touching the image.
        /// </summary>
        public static async UniTask LoadSprite(this AssetReferenceSprite sprite, Image image = null, Vector2? size = null,
            Action<Sprite> callback = null, CancellationToken token = default, object ScopeObject = null)
        {
            var handle = Addressables.LoadAssetAsync<Sprite>(sprite);
            if (ScopeObject != null)
            {
                Own(ScopeObject, handle);
            }
            var (cancelled, loaded) = await handle.ToUniTask(cancellationToken: token).SuppressCancellationThrow();
            if (cancelled)
            {
                return;
            }
            if (image != null)
            {
                image.sprite = loaded;
                if (size.HasValue)
                {
                    image.rectTransform.sizeDelta = FitSize(loaded, size.Value);
                }
            }
            callback?.Invoke(loaded);
        }

        private static Vector2 FitSize(Sprite sprite, Vector2 size)
        {
            var rect = sprite != null ? sprite.rect : default;
            if (size.x <= 0 && rect.height > 0)
            {
                size.x = size.y * rect.width / rect.height;
            }
            else if (size.y <= 0 && rect.width > 0)
            {
                size.y = size.x * rect.height / rect.width;
            }
            return size;
        }

        /// <summary>
        /// Loads the sprite into the sprite renderer without waiting (the owner keeps the load until
        /// ClearAssetsInPlace(owner)); with show, the renderer's object is shown once it is in.
        /// </summary>
        public static void Load2SpriteRender(AssetReferenceSprite sprite, SpriteRenderer renderer, object owner, bool show)
        {
            LoadSpriteRenderAsync(sprite, renderer, owner, show).Forget();
        }

        private static async UniTaskVoid LoadSpriteRenderAsync(AssetReferenceSprite sprite, SpriteRenderer renderer, object owner, bool show)
        {
            var handle = Addressables.LoadAssetAsync<Sprite>(sprite);
            Own(owner, handle);
            renderer.sprite = await handle.ToUniTask();
            if (show)
            {
                renderer.gameObject.SetActive(true);
            }
        }

        /// <summary>Loads the sprite and hands its texture to callback (for a material's map).</summary>
        public static async UniTask ConvertTex(this AssetReferenceSprite sprite, Action<Texture2D> callback)
        {
            var loaded = await Addressables.LoadAssetAsync<Sprite>(sprite);
            callback?.Invoke(loaded != null ? loaded.texture : null);
        }

        /// <summary>
        /// Puts a game card (asset "GameCardUI": its art, name, rarity and sell price) under parent at scale, at
        /// position when given; onClick makes it a button. The rarity and sell price lines show as asked, and its
        /// sprite renderers react to sprite masks as maskInteraction says.
        /// </summary>
        public static Transform LoadGameCardUI(GameCardItemData data, Transform parent, Vector3 scale, Vector2? position = null,
            Action onClick = null, bool showRarity = true, bool showSellPrice = true,
            SpriteMaskInteraction maskInteraction = SpriteMaskInteraction.VisibleInsideMask)
        {
            var card = Object.Instantiate(DatabaseSet.GetAsset<GameObject>("GameCardUI"), parent).transform;
            card.localScale = scale;
            if (position.HasValue)
            {
                card.GetComponent<RectTransform>().anchoredPosition = position.Value;
            }
            data.CardConfig.Icon.LoadSprite(card.Find("Icon").GetComponent<Image>()).Forget();
            card.Find("Name").GetComponent<TextMeshProUGUI>().text = data.CardName;
            card.Find("Rarity").gameObject.SetActive(showRarity);
            card.Find("Rarity").GetComponent<TextMeshProUGUI>().text = data.CardRarity.GetEnumTextName();
            card.Find("SellPrice").gameObject.SetActive(showSellPrice);
            card.Find("SellPrice").GetComponent<TextMeshProUGUI>().text = data.SellPrice.MoneyFormat() + Definition.ConstantVariable.Constant.LocStr.Yuan;
            card.Find("Bling").GetComponent<SpriteRenderer>().maskInteraction = maskInteraction;
            if (onClick != null)
            {
                card.gameObject.AddComponent<Button>().AddListenerWithAudio(onClick);
            }
            return card;
        }

        /// <summary>
        /// Puts a car's button (asset "AssetButton": its picture, name, kind and price) under parent; tapping it runs
        /// callback. The owner (the panel) keeps the picture's load until ClearAssetsInPlace(owner).
        /// </summary>
        public static Transform LoadCarButton(Car car, Transform parent, Action callback, long price, object owner = null)
        {
            var button = LoadAssetButton(car, parent, callback, price, owner);
            button.Find("Type").GetComponent<TextMeshProUGUI>().text = DatabaseSet.GetDatabase<CarDatabase>().GetCarTypeName(car.Type);
            return button;
        }

        /// <summary>A home's button (asset "AssetButton": its picture, name, kind and price), as LoadCarButton.</summary>
        public static Transform LoadRealEstateButton(RealEstate realEstate, Transform parent, Action callback, long price, object owner = null)
        {
            var button = LoadAssetButton(realEstate, parent, callback, price, owner);
            button.Find("Type").GetComponent<TextMeshProUGUI>().text = realEstate.RealEstateType;
            return button;
        }

        private static Transform LoadAssetButton(LifeAsset asset, Transform parent, Action callback, long price, object owner)
        {
            var button = Object.Instantiate(DatabaseSet.GetAsset<GameObject>("AssetButton"), parent).transform;
            asset.Icon.LoadSprite(button.Find("Icon").GetComponent<Image>(), null, null, default, owner).Forget();
            button.Find("Label").GetComponent<TextMeshProUGUI>().text = asset.Name;
            button.Find("Price").GetComponent<TextMeshProUGUI>().text = price.MoneyFormat() + Definition.ConstantVariable.Constant.LocStr.Yuan;
            button.GetComponent<Button>().AddListenerWithAudio(callback);
            return button;
        }

        /// <summary>Loads the texture; the owner (the panel) keeps the load until ClearAssetsInPlace(owner).</summary>
        public static async UniTask<Texture2D> LoadTexture2D(this AssetReferenceTexture2D texture, object owner)
        {
            var handle = Addressables.LoadAssetAsync<Texture2D>(texture);
            Own(owner, handle);
            return await handle;
        }

        /// <summary>Loads the texture and shows it in raw.</summary>
        public static async UniTask LoadTexture2DRawImage(AssetReferenceTexture2D texture, RawImage raw)
        {
            raw.texture = await Addressables.LoadAssetAsync<Texture2D>(texture);
        }

        /// <summary>Loads a prefab (to be instantiated by the caller).</summary>
        public static async UniTask<GameObject> LoadGameObject(AssetReference prefab)
        {
            return await Addressables.LoadAssetAsync<GameObject>(prefab);
        }

        private static void Own(object owner, AsyncOperationHandle handle)
        {
            if (!s_OwnedAssets.TryGetValue(owner, out var handles))
            {
                s_OwnedAssets[owner] = handles = new List<AsyncOperationHandle>();
            }
            handles.Add(handle);
        }

        /// <summary>Releases every asset loaded for the owner (a panel on close, or a name such as "SignDayUnion").</summary>
        public static void ClearAssetsInPlace(this object owner)
        {
            if (!s_OwnedAssets.Remove(owner, out var handles))
            {
                return;
            }
            foreach (var handle in handles)
            {
                Addressables.Release(handle);
            }
        }

        #endregion

        /// <summary>Where the player lives, as the region and the city (东部沿海上海).</summary>
        public static string GetSpecificLocationDesc(LifePlayer player)
        {
            return player.CurrentArea.FullAreaName;
        }

        /// <summary>The name of the schedule board's place (公司, 练习室 …).</summary>
        public static string GetSchedulePlaceDesc(this EnumSchedulePlace place)
        {
            return CoreMain.Loc.GS("[EnumSchedulePlace." + place + "]");
        }

        /// <summary>The label of the schedule board's place, its name.</summary>
        public static string GetLabelTextName(this EnumSchedulePlace place)
        {
            return place.GetSchedulePlaceDesc();
        }

        /// <summary>The name of the kind of work order (交流通告 …).</summary>
        public static string GetJobOrderDesc(EnumJobOrder jobOrder)
        {
            return CoreMain.Loc.GS("[EnumJobOrder." + jobOrder + "]");
        }

        #region Behaviours

        /// <summary>
        /// The number the year's behaviour keeps: drawn from min to max (both in) and kept the first time it is asked
        /// for in a year, the same number afterwards.
        /// </summary>
        public static int AutoRecordBehavior(string key, int min, int max)
        {
            var life = Life.CurrentLife;
            if (life.GetTriggerBehaviorUserData(key) is int recorded)
            {
                return recorded;
            }
            int value = App.Make<IFixedRandom>().Range(min, max, true);
            life.TriggerBehavior(key, value);
            return value;
        }

        /// <summary>Sets the number the year's behaviour keeps.</summary>
        public static void AutoModifyBehavior(string key, int value)
        {
            Life.CurrentLife.TriggerBehavior(key, value, false);
        }

        #endregion

        /// <summary>The enum value's text: "[EnumType.Value]" in the localization table.</summary>
        public static string GetEnumTextName(this Enum value)
        {
            return CoreMain.Loc.GS("[" + value.GetType().Name + "." + value + "]");
        }

        /// <summary>True when value lies within region.x to region.y, both ends in.</summary>
        public static bool SatisfyRegion(float value, Vector2 region)
        {
            return value >= region.x && value <= region.y;
        }

        /// <summary>Whether the value lies within min and max, both included.</summary>
        public static bool SatisfyRegion(float value, float min, float max)
        {
            return SatisfyRegion(value, new Vector2(min, max));
        }

        /// <summary>True when value lies from range.x to range.y, both included.</summary>
        public static bool IsInRange(this Vector2Int range, int value)
        {
            return range.x <= value && value <= range.y;
        }

        /// <summary>count flags in a random order, trueCount of them true (all when trueCount is more), drawn from the world's fixed random.</summary>
        public static bool[] GetRandomBox(int count, int trueCount)
        {
            var box = Enumerable.Range(0, count).Select(i => i < trueCount).ToArray();
            var random = App.Make<IFixedRandom>();
            for (int i = box.Length - 1; i > 0; i--)
            {
                int j = random.Range(0, i + 1);
                (box[i], box[j]) = (box[j], box[i]);
            }
            return box;
        }

        #region Random

        /// <summary>A number from range.x to range.y drawn from the world's fixed random; range.y only when includeMax.</summary>
        public static int RandomInRange(this Vector2Int range, bool includeMax = false)
        {
            return App.Make<IFixedRandom>().Range(range.x, range.y, includeMax);
        }

        /// <summary>A number from range.x to range.y drawn from the world's fixed random; range.y only when includeMax.</summary>
        public static float RandomInRange(this Vector2 range, bool includeMax = false)
        {
            return App.Make<IFixedRandom>().Range(range.x, range.y, includeMax);
        }

        /// <summary>True with the chance probability, in percent (50 is one time in two), drawn from the world's fixed random.</summary>
        public static bool SatisfyProbility(double probability, bool includeMax = false)
        {
            return App.Make<IFixedRandom>().Range(0.0, 100.0, includeMax) < probability;
        }

        /// <summary>
        /// An element of the list drawn from random (the world's fixed random when null); isBaseH draws it from
        /// the engine's own random instead, for what is only shown (tips, comments) and must not move the world's
        /// random on.
        /// </summary>
        public static T GetRandomElement<T>(this IList<T> list, IFixedRandom random = null, bool isBaseH = false)
        {
            int index = isBaseH ? Random.Range(0, list.Count) : (random ?? App.Make<IFixedRandom>()).Range(0, list.Count);
            return list[index];
        }

        /// <summary>The count elements from start on (fewer when the list ends first).</summary>
        public static List<T> GetElementFromIndex<T>(this List<T> list, int start, int count)
        {
            return list.Skip(start).Take(count).ToList();
        }

        /// <summary>Swaps the elements at the two indexes.</summary>
        public static void ChangeElementIndex<T>(this IList<T> list, int from, int to)
        {
            (list[from], list[to]) = (list[to], list[from]);
        }

        /// <summary>
        /// count different elements of the list, in the order drawn (all of them when it has fewer), drawn from
        /// random (the world's fixed random when null); isBaseH draws them from the engine's own random instead.
        /// </summary>
        public static List<T> GetRandomSpecificNumElement<T>(this IList<T> list, int count, IFixedRandom random = null,
            bool isBaseH = false)
        {
            if (!isBaseH)
            {
                random ??= App.Make<IFixedRandom>();
            }
            var left = new List<T>(list);
            var drawn = new List<T>();
            while (drawn.Count < count && left.Count > 0)
            {
                int index = isBaseH ? Random.Range(0, left.Count) : random.Range(0, left.Count);
                drawn.Add(left[index]);
                left.RemoveAt(index);
            }
            return drawn;
        }

        /// <summary>Puts the rarest goods first: the dearest at the base price, goods of one price keeping their order.</summary>
        public static void SortExotic<T>(List<T> items) where T : Item
        {
            var sorted = items.OrderByDescending(item => item.Price.Base).ToList();
            items.Clear();
            items.AddRange(sorted);
        }

        /// <summary>Shuffles the list in place with the engine's own random.</summary>
        public static void RealRandomList<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        #endregion

        #region Input

        /// <summary>
        /// 输入检查
        /// Checks a typed text: an empty one is refused with emptyTip, one longer than maxLength characters with
        /// overLengthTip (both have defaults). A refusal is told in a dialog under title; true when the text passes.
        /// </summary>
        public static bool CheckInput(this string input, string title, int maxLength, string overLengthTip = null,
            string emptyTip = null)
        {
            string refusal = null;
            if (string.IsNullOrWhiteSpace(input))
            {
                refusal = emptyTip ?? CoreMain.Loc.GS("[Pet.ChangeNameTip]");
            }
            else if (input.Length > maxLength)
            {
                refusal = overLengthTip ?? string.Format(CoreMain.Loc.GS("[CustomHelper.InputTooLong]"), maxLength);
            }
            if (refusal == null)
            {
                return true;
            }
            DialogFactory.Dialog().SetTitle(title).AddText(refusal).Show();
            return false;
        }

        /// <summary>True when the text holds only letters (Chinese ones too) and digits: no spaces, marks or symbols.</summary>
        public static bool NoIllegalCharacterCheck(this string text)
        {
            foreach (char c in text)
            {
                if (!char.IsLetterOrDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Collections

        /// <summary>The entry at this place of the dictionary's order.</summary>
        public static KeyValuePair<TKey, TValue> GetKeyValueByIndex<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, int index)
        {
            return dictionary.ElementAt(index);
        }

        #endregion

        #region Contact

        /// <summary>The address the players' save files are mailed to.</summary>
        private const string FeedbackMail = "feedback@studio.example";

        /// <summary>The game's ID in the TapTap store.</summary>
        private const string TapTapAppID = "100000";

        /// <summary>
        /// Hands the save file at dbPath, with the world's ID and the player's words, to the phone's mail composer,
        /// addressed to the studio.
        /// </summary>
        public static UniTask SendEmail(string dbPath, int worldID, string content)
        {
            NativePlugins.NativeMail.Send(FeedbackMail, "SaveDB World " + worldID, content, dbPath);
            return UniTask.CompletedTask;
        }

        /// <summary>Opens the game's page in the TapTap store, where the player can rate it (the thanks come back with AlgorithmHelper.CheckRegret).</summary>
        public static void Jump2TapTap()
        {
            if (PlayerPrefs.GetInt(AlgorithmHelper.RegretKey, 0) == 0)
            {
                PlayerPrefs.SetInt(AlgorithmHelper.RegretKey, 1);
            }
            NativePlugins.NativeStore.OpenStorePage("TapTap", TapTapAppID);
        }

        #endregion

        #region Ads

        /// <summary>
        /// Plays the reward ad named adName (the reward video of the ad options); onRewarded runs when it reports
        /// that it was watched, onFailed when it was not (the ad of this build always is).
        /// </summary>
        public static void ShowReward(string adName, Action onRewarded, Action onFailed = null)
        {
            RewardAd.Play(adName, onRewarded);
        }

        #endregion

        #region Life events

        /// <summary>The handlers added to the life events, which end with the life (LifeEventDispatcherClear).</summary>
        private static readonly List<KeyValuePair<string, EventHandler>> s_LifeEventHandlers = new List<KeyValuePair<string, EventHandler>>();

        /// <summary>
        /// Adds the handler to the life event; removeBeforeAdd first takes it off (it then listens last, and once).
        /// </summary>
        public static void LifeEventDispatcherRegiter(this string eventName, EventHandler handler, bool removeBeforeAdd = true)
        {
            if (removeBeforeAdd)
            {
                Dispatcher.RemoveListener(eventName, handler);
            }
            Dispatcher.AddListener(eventName, handler);
            s_LifeEventHandlers.Add(new KeyValuePair<string, EventHandler>(eventName, handler));
        }

        /// <summary>
        /// Takes off every handler added to the life events: a new life's panels are made anew and add their own, so
        /// those of the panels released with the last life must not answer too.
        /// </summary>
        public static void LifeEventDispatcherClear()
        {
            foreach (var pair in s_LifeEventHandlers)
            {
                Dispatcher.RemoveListener(pair.Key, pair.Value);
            }
            s_LifeEventHandlers.Clear();
        }

        /// <summary>Raises the life event: its handlers get sender and args.</summary>
        public static void LifeEventDispatcherRaiseEvent(this string eventName, object sender = null, EventArgs args = null)
        {
            Dispatcher.Raise(eventName, sender, args);
        }

        public static void LifeEventRemoveListener(this string eventName, EventHandler handler)
        {
            Dispatcher.RemoveListener(eventName, handler);
        }

        #endregion

        /// <summary>
        /// Loads the pet's model and films it with the camera of this kind into raw (the whole model when expand, its
        /// upper half else); the model goes into recyclePets so the panel can let its camera go, and act gets it.
        /// </summary>
        public static async UniTask AsyncLoadPet(LifePlayer.PetData pet, RawImage raw, List<PetModelData> recyclePets,
            EnumPetModelCamera camera = EnumPetModelCamera.Default, bool expand = false, Action<PetModelData> act = null)
        {
            var model = await PetModelFactory.GetUIModel(pet);
            ShowPetModel(model, camera, raw, recyclePets, expand, act);
        }

        /// <summary>Loads the model of a pet on sale and films it into raw, as AsyncLoadPet does.</summary>
        public static async UniTask AsyncLoadMarketPet(MarketPetInfo info, RawImage raw, List<PetModelData> recyclePets,
            Action<PetModelData> act = null)
        {
            var model = await PetModelFactory.GetMarketModel(info);
            ShowPetModel(model, EnumPetModelCamera.Default, raw, recyclePets, false, act);
        }

        /// <summary>Shows what the model's camera of this kind films in raw.</summary>
        public static void SetCameraRT(PetModelData model, EnumPetModelCamera camera, RawImage raw)
        {
            raw.texture = model.GetCamera(camera).targetTexture;
        }

        /// <summary>Shows what the person's model camera of this kind films in raw.</summary>
        public static void SetCameraRT(ModelData model, EnumPlayerModelCamera camera, RawImage raw)
        {
            model.SetCameraRT(camera, raw);
        }

        /// <summary>
        /// True when the two pets may have young together: neither is the other's parent and they have no parent in
        /// common.
        /// </summary>
        public static bool PetHaveBabaEthicalCheck(LifePlayer.PetData mother, LifePlayer.PetData father)
        {
            bool IsParent(LifePlayer.PetData child, LifePlayer.PetData parent)
            {
                return (child.FatherOwnerId == parent.OwnerId && child.FatherPetId == parent.Id)
                       || (child.MotherOwnerId == parent.OwnerId && child.MotherPetId == parent.Id);
            }

            bool sameFather = mother.FatherPetId != 0 && mother.FatherOwnerId == father.FatherOwnerId && mother.FatherPetId == father.FatherPetId;
            bool sameMother = mother.MotherPetId != 0 && mother.MotherOwnerId == father.MotherOwnerId && mother.MotherPetId == father.MotherPetId;
            return !IsParent(mother, father) && !IsParent(father, mother) && !sameFather && !sameMother;
        }

        /// <summary>The players of the life that match, the dead ones too.</summary>
        public static List<LifePlayer> FindPlayers(Func<LifePlayer, bool> match)
        {
            return ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>().Where(match).ToList();
        }

        /// <summary>The value, or min when it is lower.</summary>
        public static int SetMinLimit(int value, int min)
        {
            return Math.Max(value, min);
        }

        /// <summary>The conditions as the player reads them, one a line.</summary>
        public static string GetConditionDesc(List<LifeConditionData> conditions)
        {
            return string.Join("\n", conditions.Select(o => string.Format(CoreMain.Loc.GS("[LifeCondition." + o.Property + "Format]"), o.Min)));
        }

        /// <summary>Takes every handler off the life event.</summary>
        public static void LifeEventRemoveAllListeners(string eventName)
        {
            Dispatcher.RemoveListener(eventName);
        }

        #region Strangers

        /// <summary>The youngest age a man (22) or a woman (20) may marry at.</summary>
        public static int GetLimitMarrigeAge(EnumGender gender)
        {
            return gender == EnumGender.Male ? 22 : 20;
        }

        /// <summary>True when one of the gender is too young at this age to marry.</summary>
        public static bool NotSatisfyMarrigeAge(EnumGender gender, int age)
        {
            return age < GetLimitMarrigeAge(gender);
        }

        /// <summary>The words for a family's wealth, 0 (poor) to 3 (rich).</summary>
        public static string GetFamilyConditionDesc(int familyCondition)
        {
            return CoreMain.Loc.GS("[FamilyCondition." + familyCondition + "]");
        }

        /// <summary>The words for a love state.</summary>
        public static string GetEmotionStateStr(this EnumEmotionalState state)
        {
            return CoreMain.Loc.GS("[EnumEmotionalState." + state + "]");
        }

        /// <summary>The region and the city level of the place the self player lives in (the same whether or not self).</summary>
        public static (EnumRegion, EnumCityLevel) GetRegionAndCityLv(bool self)
        {
            var player = LifePlayer.SelfPlayer;
            return (player.CurrentRegion, player.CurrentCityLevel);
        }

        /// <summary>
        /// A stranger of this age and gender, who likes the self player's kind likePercent percent, with looks about
        /// looks and the personality given (one drawn when empty). carryPet brings a pet of a species along, withJob
        /// gives a job and its salary from the stranger table, useTemplate dresses them in the outfit modelIndex of
        /// version; checkSameLastName keeps their family name apart from relatedPlayer's, lastName gives it.
        /// checkNPCExists keeps their name apart from the people of the life and the strangers met this year, and
        /// insertToDatabase counts them among those strangers.
        /// </summary>
        public static SpecificStrangerData GetSpecificStrangerData(int age, EnumGender gender, int likePercent, string personality, int looks,
            bool carryPet = false, bool withJob = false, bool useTemplate = false, int version = 0, int modelIndex = 0,
            bool checkSameLastName = false, LifePlayer relatedPlayer = null, string lastName = null, bool insertToDatabase = true,
            bool checkNPCExists = true)
        {
            var random = App.Make<IFixedRandom>();
            var names = DatabaseSet.GetDatabase<NameDatabase>();
            var met = Life.CurrentLife.GetTriggerBehaviorUserData(StrangerNamesKey) as List<string> ?? new List<string>();
            string first, last;
            int tries = 0;
            do
            {
                first = gender == EnumGender.Male ? names.GetRandomMaleName() : names.GetRandomFemaleName();
                last = string.IsNullOrEmpty(lastName) ? names.GetRandomLastName() : lastName;
                while (checkSameLastName && relatedPlayer != null && last == relatedPlayer.LastName && string.IsNullOrEmpty(lastName))
                {
                    last = names.GetRandomLastName();
                }
            }
            while (checkNPCExists && ++tries < 20 && (met.Contains(last + first) || FindPlayer(p => p.FullName == last + first) != null));

            var lifeStage = age < 3 ? EnumLifeStage.Baby : age < 12 ? EnumLifeStage.Child : age < 36 ? EnumLifeStage.Young : age < 60 ? EnumLifeStage.Middle : EnumLifeStage.Old;
            var data = new StrangerData
            {
                FirstName = first,
                LastName = last,
                Gender = gender,
                AgeRange = new Vector2Int(age, age),
                Looks = new Vector2Int(Math.Clamp(looks, 0, 100), Math.Clamp(looks, 0, 100)),
                Health = new Vector2Int(random.Range(50, 80), 100),
                PersonalityName = personality,
                EmotionalState = age < 18 ? EnumEmotionalState.Child : EnumEmotionalState.Single,
                Avatar = DatabaseSet.GetDatabase<AvatarDatabase>().GetRandomAvatar(gender, lifeStage, looks),
                ClothData = useTemplate
                    ? DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(lifeStage, gender, modelIndex, version)
                    : DatabaseSet.GetDatabase<ClothDatabase>().GetRandomDefaultCloth(lifeStage, gender),
            };
            data.InitPersonalityStuff();
            if (withJob)
            {
                var job = DatabaseSet.GetDatabase<StrangerDatabase>().Jobs.GetRandomElement(random);
                data.JobName = job.Name;
                data.Salary = random.Range(job.Salary.x, job.Salary.y, true);
            }
            var stranger = new SpecificStrangerData
            {
                GUID = Guid.NewGuid().ToString("N"),
                Age = age,
                LikePercent = likePercent,
                FamilyCondition = random.Range(0, 4),
                data = data,
            };
            if (carryPet)
            {
                var species = DatabaseSet.GetDatabase<PetDatabase>().Tables.GetRandomElement(random);
                stranger.CarryPet = new LifePlayer.PetData
                {
                    Name = species.SpeciesNameLibrary.GetRandomElement(random),
                    SpeciesId = species.GUID,
                    BreedId = species.PetBreeds.GetRandomElement(random).GUID,
                };
                stranger.CarryPet.Age.Value = random.Range(1, 10, true);
            }
            if (insertToDatabase)
            {
                met.Add(stranger.GetFullName());
                Life.CurrentLife.TriggerBehavior(StrangerNamesKey, met, false);
            }
            return stranger;
        }

        /// <summary>
        /// A stranger for a blind date with the player, of the gender: of this age (when 0, the player's age give or
        /// take 3, at least the age one may marry at), with a job, looks from 25 to 90 and a family.
        /// </summary>
        public static SpecificStrangerData GetBlindDataNpcData(LifePlayer player, EnumGender gender, int age = 0)
        {
            var random = App.Make<IFixedRandom>();
            if (age == 0)
            {
                age = Math.Max(player.Age.Value + random.Range(-3, 3, true), GetLimitMarrigeAge(gender));
            }
            int likePercent = AlgorithmHelper.CalLikePercent(gender, EnumActivitiesType.CornerMatchmaking);
            return GetSpecificStrangerData(age, gender, likePercent, string.Empty, random.Range(25, 90), false, true, false, 0, 0, true, player);
        }

        /// <summary>Loads the stranger's model and films it with the camera of this kind into raw; the model goes into recycleModels.</summary>
        public static async UniTask AsyncLoadStranger(SpecificStrangerData stranger, RawImage raw, Dictionary<SpecificStrangerData, ModelData> recycleModels,
            EnumPlayerModelCamera camera = EnumPlayerModelCamera.Tile)
        {
            var model = await ModelFactory.GetStrangerUIModel(stranger);
            SetCameraRT(model, camera, raw);
            recycleModels[stranger] = model;
        }

        /// <summary>Loads the player's model and films it into raw; the model goes into recycleModels so the panel can let its camera go.</summary>
        public static async UniTask AsyncLoadPlayer(LifePlayer player, RawImage raw, List<ModelData> recycleModels,
            EnumPlayerModelCamera camera = EnumPlayerModelCamera.Default)
        {
            var model = await ModelFactory.GetUIModel(player);
            SetCameraRT(model, camera, raw);
            if (!recycleModels.Contains(model))
            {
                recycleModels.Add(model);
            }
        }

        /// <summary>Loads the model of the child of the orphanage and films it into raw; the model goes into recycleModels.</summary>
        public static async UniTask AsyncLoadAdoptChild(AdoptChildData child, RawImage raw, Dictionary<AdoptChildData, ModelData> recycleModels)
        {
            var model = await ModelFactory.GetAdoptUIModel(child);
            SetCameraRT(model, EnumPlayerModelCamera.CommonModel, raw);
            recycleModels[child] = model;
        }

        /// <summary>The behaviour that keeps the names of the strangers met this year.</summary>
        private const string StrangerNamesKey = "StrangerNamesThisYear";

        #endregion

        private static void ShowPetModel(PetModelData model, EnumPetModelCamera camera, RawImage raw, List<PetModelData> recyclePets,
            bool expand, Action<PetModelData> act)
        {
            var cam = model.GetCamera(camera);
            cam.rect = expand ? new Rect(0f, 0f, 1f, 1f) : new Rect(0f, 0.5f, 1f, 0.5f);
            raw.texture = cam.targetTexture;
            if (!recyclePets.Contains(model))
            {
                recyclePets.Add(model);
            }
            act?.Invoke(model);
        }
    }
}
