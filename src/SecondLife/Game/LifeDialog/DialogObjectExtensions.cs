using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifeModel;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialogDefine;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeSick;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 对话框构建
    /// The builders of a dialog. Each adds to the dialog (a text, a control, an option ...) and returns it, so
    /// that they chain; Show puts the built dialog in the game's dialog queue.
    /// </summary>
    public static class DialogObjectExtensions
    {
        /// <summary>The event (IEventDispatcher) that closes the dialog up, without choosing an option.</summary>
        public const string HideCurrentItemEvent = "DialogObjectExtensions.HideCurrentItemEvent";

        /// <summary>Sets the title; a subtitle stands on its own line under it.</summary>
        public static DialogObject SetTitle(this DialogObject dialog, string title, string subTitle = null)
        {
            dialog.Title.text = subTitle == null ? title : title + "\n" + subTitle;
            return dialog;
        }

        /// <summary>Adds a text (TextN) about the illness, and a text of what treating it costs and how likely it cures.</summary>
        public static DialogObject AddText<TSick>(this DialogObject dialog, string text, bool playAudio, bool closeDialogIcon, TSick sick) where TSick : Sick
        {
            dialog.AddText(text, playAudio, closeDialogIcon);
            AddTextNode(dialog, string.Format(CoreMain.Loc.GS("[Dialog.SickCureFormat]"), sick.RangePrice.x, sick.RangePrice.y, sick.CureProbability));
            return dialog;
        }

        /// <summary>Adds a text (TextN).</summary>
        /// <param name="playAudio">No caller asks for the text's sound, which this build has not got.</param>
        /// <param name="closeDialogIcon">The dialog gets its Close button even when it has options.</param>
        /// <param name="callback">Every caller passes null.</param>
        /// <param name="closeAutoAfterTypeWord">The dialog closes itself once the text is typed out (here it shows whole at once).</param>
        public static DialogObject AddText(this DialogObject dialog, string text, bool playAudio = false, bool closeDialogIcon = false, Action callback = null,
            bool closeAutoAfterTypeWord = false)
        {
            AddTextNode(dialog, text);
            dialog.CloseIcon |= closeDialogIcon;
            dialog.CloseAfterTypeWord |= closeAutoAfterTypeWord;
            return dialog;
        }

        /// <summary>Adds a text in a box of the named look (ItemPriceBox ...); the look is art, not drawn here.</summary>
        public static DialogObject AddText(this DialogObject dialog, string text, string style, bool playAudio = false)
        {
            AddTextNode(dialog, text);
            return dialog;
        }

        /// <summary>Adds a text, aligned and, when outlineWidth is above 0, that wide; textMesh is the text, to change later.</summary>
        public static DialogObject AddText(this DialogObject dialog, string text, out TextMeshProUGUI textMesh, bool playAudio = false,
            TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft, float outlineWidth = 0)
        {
            textMesh = AddTextNode(dialog, text);
            Shape(textMesh, alignment, outlineWidth);
            return dialog;
        }

        /// <summary>Adds a text, aligned and, when outlineWidth is above 0, that wide.</summary>
        public static DialogObject AddText(this DialogObject dialog, string text, TextAlignmentOptions alignment, float outlineWidth = 0)
        {
            Shape(AddTextNode(dialog, text), alignment, outlineWidth);
            return dialog;
        }

        /// <summary>
        /// Adds a line of an exam's progress: for each of the total questions, 对 or 错 for those answered so far
        /// (results, in order), ○ for the rest.
        /// </summary>
        public static DialogObject AddQuestionRightNum(this DialogObject dialog, int total, List<bool> results)
        {
            var marks = new System.Text.StringBuilder();
            for (int i = 0; i < total; i++)
            {
                marks.Append(i < results.Count ? (results[i] ? "对" : "错") : "○");
            }
            AddTextNode(dialog, string.Format("答题进度：{0}（答对{1}/{2}）", marks, results.FindAll(right => right).Count, total));
            return dialog;
        }

        /// <summary>Adds a text that the caller changes later through textMesh.</summary>
        public static DialogObject AddTextOut(this DialogObject dialog, string text, out TextMeshProUGUI textMesh, bool playAudio = false)
        {
            return dialog.AddText(text, out textMesh, playAudio);
        }

        /// <summary>Adds an image (ImageN) of the sprite right after the title and the images already there.</summary>
        public static DialogObject AddImageAfterTitle(this DialogObject dialog, Sprite sprite)
        {
            AddImageAfterTitle(dialog).sprite = sprite;
            return dialog;
        }

        /// <summary>
        /// Adds an image (ImageN) of the referenced sprite right after the title and the images already there;
        /// maxHeight above 0 is its height, fullWidth stretches it across the dialog.
        /// </summary>
        public static DialogObject AddImageReferenceAfterTitle(this DialogObject dialog, AssetReferenceSprite reference, float maxHeight = 0, bool fullWidth = false)
        {
            var image = AddImageAfterTitle(dialog);
            image.sprite = Load(reference);
            var rect = image.rectTransform;
            if (maxHeight > 0)
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, maxHeight);
            }
            if (fullWidth)
            {
                rect.anchorMin = new Vector2(0, rect.anchorMin.y);
                rect.anchorMax = new Vector2(1, rect.anchorMax.y);
            }
            return dialog;
        }

        /// <summary>Sets the line above the title (Header).</summary>
        public static DialogObject SetHeader(this DialogObject dialog, string header)
        {
            dialog.HeaderLabel.text = header;
            return dialog;
        }

        /// <summary>
        /// Adds, as AddImageReferenceAfterTitle does, the image of an outfit's clothes bag (icon) with the outfit
        /// (cloth) over it (ImageN/ClothImage).
        /// </summary>
        public static DialogObject AddClothImageReferenceAfterTitle(this DialogObject dialog, AssetReferenceSprite icon, AssetReferenceSprite cloth,
            float maxHeight = 0, bool fullWidth = false)
        {
            dialog.AddImageReferenceAfterTitle(icon, maxHeight, fullWidth);
            var image = dialog.Content.GetChild(dialog.Title.transform.GetSiblingIndex() + dialog.ImagesAfterTitle);
            var clothImage = new GameObject("ClothImage", typeof(RectTransform));
            clothImage.transform.SetParent(image, false);
            clothImage.AddComponent<Image>().sprite = Load(cloth);
            return dialog;
        }

        /// <summary>Adds the box of an item's particulars (ItemInfoBoxN: its section, value, sell price, shelf life) for the caller to fill in through text.</summary>
        public static DialogObject AddItemInfoBox(this DialogObject dialog, out TextMeshProUGUI text)
        {
            text = dialog.AddNode("ItemInfoBox").AddComponent<TextMeshProUGUI>();
            return dialog;
        }

        /// <summary>Adds the head photo (HeadRawN) of a person with these looks in these clothes right after the title and the images already there.</summary>
        public static DialogObject AddHeadRawAfterTitle(this DialogObject dialog, LifeAvatar avatar, LifePlayer.ClothData cloth)
        {
            var node = dialog.AddNode("HeadRaw");
            node.transform.SetSiblingIndex(dialog.Title.transform.GetSiblingIndex() + dialog.ImagesAfterTitle + 1);
            dialog.ImagesAfterTitle++;
            node.AddComponent<RawImage>().LoadAsyncTextureByAvatarAndCloth(avatar, cloth).Forget();
            return dialog;
        }

        /// <summary>Adds a game card (GameCardN: its art, name and rarity) at scale.</summary>
        public static DialogObject AddGameCardUI(this DialogObject dialog, GameCardItemData data, Vector3 scale)
        {
            CustomHelper.LoadGameCardUI(data, dialog.AddNode("GameCard").transform, scale, null, null, true, false);
            return dialog;
        }

        /// <summary>Adds an image (ImageN) of the referenced sprite, in a frame of the style's look, height high when above 0.</summary>
        public static DialogObject AddImageReferenceWithStyle(this DialogObject dialog, AssetReferenceSprite reference, EnumDialogStyle style = EnumDialogStyle.Default, float height = 0)
        {
            var image = dialog.AddNode("Image").AddComponent<Image>();
            image.sprite = Load(reference);
            if (height > 0)
            {
                image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x, height);
            }
            return dialog;
        }

        /// <summary>
        /// Adds the farm block (DiaFarmItemN, the prefab of the farm item's type: titles, state lines, a description,
        /// a warning sign, the fame bar and a list) for the caller to fill in through item.
        /// </summary>
        public static DialogObject AddDiaFarmItem(this DialogObject dialog, out GameObject item, EnumFarmItemType farmItemType = EnumFarmItemType.Normal)
        {
            var node = dialog.AddNode("DiaFarmItem");
            item = UnityEngine.Object.Instantiate(DatabaseSet.GetAsset<GameObject>("DiaFarmItem" + farmItemType), node.transform);
            return dialog;
        }

        /// <summary>Adds the head of the stranger (a RawImage, ImageN) right after the title and the images already there.</summary>
        public static DialogObject AddStrangerHeadRawImageAfterTitle(this DialogObject dialog, SpecificStrangerData stranger)
        {
            var node = dialog.AddNode("Image");
            node.transform.SetSiblingIndex(dialog.Title.transform.GetSiblingIndex() + dialog.ImagesAfterTitle + 1);
            dialog.ImagesAfterTitle++;
            var raw = node.AddComponent<RawImage>();
            FilmStranger(stranger, raw).Forget();
            return dialog;
        }

        private static async UniTaskVoid FilmStranger(SpecificStrangerData stranger, RawImage raw)
        {
            var model = await ModelFactory.GetStrangerUIModel(stranger);
            model.SetCameraRT(EnumPlayerModelCamera.StrangerHeadPortraitCamera, raw);
        }

        /// <summary>Adds the ticket of a lottery buy dialog (LotteryBuyItemN, see LotteryBuyItem).</summary>
        public static DialogObject AddLotteryBuyItem(this DialogObject dialog, out LotteryBuyItem item)
        {
            item = new LotteryBuyItem();
            item.Build(dialog.AddNode("LotteryBuyItem").transform);
            return dialog;
        }

        /// <summary>Adds the scratching of the held lottery tickets (LotteryCrashItemN, see LotteryCrashItem).</summary>
        public static DialogObject AddLotteryCrashItem(this DialogObject dialog, out LotteryCrashItem item)
        {
            item = new LotteryCrashItem();
            item.Build(dialog.AddNode("LotteryCrashItem").transform);
            return dialog;
        }

        /// <summary>
        /// Adds a car's info block (CarInfoItemN, asset "CarInfoItem": picture, plate, maker, kind, speed, durability,
        /// upkeep and description) for the caller to fill in through item.
        /// </summary>
        public static DialogObject AddCarInfoItem(this DialogObject dialog, out GameObject item)
        {
            item = UnityEngine.Object.Instantiate(DatabaseSet.GetAsset<GameObject>("CarInfoItem"), dialog.AddNode("CarInfoItem").transform);
            return dialog;
        }

        /// <summary>
        /// Adds a home's info block (AssetInfoItemN, asset "AssetInfoItem": picture, kind, city, floor space, rooms,
        /// pet rooms, scenic spot and description) for the caller to fill in through item.
        /// </summary>
        public static DialogObject AddAssetInfoItem(this DialogObject dialog, out GameObject item)
        {
            item = UnityEngine.Object.Instantiate(DatabaseSet.GetAsset<GameObject>("AssetInfoItem"), dialog.AddNode("AssetInfoItem").transform);
            return dialog;
        }

        /// <summary>
        /// Adds the slider of a joint purchase (BuyAssetSliderN, asset "BuyAssetSlider": Slider from 0 to 100 in
        /// whole numbers, the own share in percent, and the lover's mood Slider/Mood) for the caller to set up.
        /// </summary>
        public static DialogObject AddBuyAssetSlider(this DialogObject dialog, out GameObject item)
        {
            item = UnityEngine.Object.Instantiate(DatabaseSet.GetAsset<GameObject>("BuyAssetSlider"), dialog.AddNode("BuyAssetSlider").transform);
            var slider = item.transform.Find("Slider").GetComponent<Slider>();
            slider.minValue = 0;
            slider.maxValue = 100;
            slider.wholeNumbers = true;
            return dialog;
        }

        /// <summary>
        /// Adds an option (OptionN): choosing it runs action, then closes the dialog unless isClose is false.
        /// An Auto option is also chosen when the dialog's time runs out; a TimeOut option is only chosen then
        /// and is not shown.
        /// </summary>
        /// <param name="addLifEvent">No caller asks for the choice to be a life event; eventDesc goes with it.</param>
        public static DialogObject AddOption(this DialogObject dialog, string label, Action action = null, EnumEventType eventType = EnumEventType.None,
            bool isClose = true, bool addLifEvent = false, string eventDesc = "")
        {
            dialog.AddOptionButton(label, action, eventType, isClose);
            return dialog;
        }

        /// <summary>Adds an option labelled label after a text (TextN) that tells what choosing it does (desc), as AddOption does.</summary>
        public static DialogObject AddOption(this DialogObject dialog, string desc, string label, Action action, EnumEventType eventType = EnumEventType.None,
            bool isClose = true, bool addLifEvent = false, string eventDesc = "")
        {
            return dialog.AddText(desc).AddOption(label, action, eventType, isClose);
        }

        /// <summary>Adds an option as the other AddOption does; button is its Button, to enable or disable later.</summary>
        /// <param name="addLifEvent">A life event of the choice is not recorded here.</param>
        public static DialogObject AddOption(this DialogObject dialog, string label, EnumEventType eventType, out Button button, Action action = null,
            bool isClose = true, bool addLifEvent = false)
        {
            button = dialog.AddOptionButton(label, action, eventType, isClose);
            return dialog;
        }

        /// <summary>Adds the rules of a career as a text, its colour tag (colorPrefix, as "<color=#32323E>") before it.</summary>
        public static DialogObject AddStarInfo(this DialogObject dialog, string text, string colorPrefix)
        {
            return dialog.AddText(colorPrefix + text + "</color>");
        }

        /// <summary>Adds a text a contract level the company offers the player: its name and yearly salary.</summary>
        public static DialogObject AddContracts(this DialogObject dialog, LifePlayer player, StarFindCompanyInfo company, List<EnumContractLv> contractLvs)
        {
            foreach (var contractLv in contractLvs)
            {
                dialog.AddText(string.Format("{0}：年薪{1}元", player.GetContractLvDesc(contractLv), company.GetSalary(contractLv).MoneyFormat()));
            }
            return dialog;
        }

        /// <summary>
        /// Adds an answer of a question (OptionN: IndexIcon/IndexLabel shows index, Label the answer, Result the right or
        /// wrong mark). Choosing it runs action and leaves the dialog up, and no answer can be chosen after it.
        /// </summary>
        public static DialogObject AddAnswerOption(this DialogObject dialog, string index, string label, EnumEventType eventType, Action action)
        {
            Button button = null;
            button = dialog.AddOptionButton(label, () =>
            {
                dialog.AnswerOptions.ForEach(answer => answer.interactable = false);
                action?.Invoke();
            }, eventType, false);
            button.transform.Find("Text").gameObject.name = "Label";
            var indexIcon = new GameObject("IndexIcon", typeof(RectTransform));
            indexIcon.transform.SetParent(button.transform, false);
            var indexLabel = new GameObject("IndexLabel", typeof(RectTransform));
            indexLabel.transform.SetParent(indexIcon.transform, false);
            indexLabel.AddComponent<TextMeshProUGUI>().text = index;
            var result = new GameObject("Result", typeof(RectTransform));
            result.transform.SetParent(button.transform, false);
            result.AddComponent<Image>().color = new Color(1, 1, 1, 0);
            button.gameObject.AddComponent<Image>();
            dialog.AnswerOptions.Add(button);
            return dialog;
        }

        /// <summary>Adds the confirm option of a question dialog: it closes the dialog, running what SetQuestionResultConfirmButtonStatus set.</summary>
        public static DialogObject AddQuestionResultConfirmOption(this DialogObject dialog)
        {
            dialog.QuestionConfirmButton = dialog.AddOptionButton(CoreMain.Loc.GS("[Constant.LocStr.OK]"), () => dialog.QuestionConfirmAction?.Invoke(),
                EnumEventType.None, true);
            return dialog;
        }

        /// <summary>Lets the confirm option of a question dialog be chosen or not, and sets what confirming does (when given).</summary>
        public static DialogObject SetQuestionResultConfirmButtonStatus(this DialogObject dialog, bool interactable, Action action = null)
        {
            dialog.QuestionConfirmButton.interactable = interactable;
            if (action != null)
            {
                dialog.QuestionConfirmAction = action;
            }
            return dialog;
        }

        /// <summary>Adds an exam's grades (ExamGrades) and, when showTotal, their total (ExamTotal).</summary>
        public static DialogObject AddExamGradeItemText(this DialogObject dialog, string grades, string total, bool showTotal)
        {
            dialog.AddNode("ExamGrades", false).AddComponent<TextMeshProUGUI>().text = grades;
            if (showTotal)
            {
                dialog.AddNode("ExamTotal", false).AddComponent<TextMeshProUGUI>().text = total;
            }
            return dialog;
        }

        /// <summary>Adds an option that only closes the dialog.</summary>
        public static DialogObject AddCloseOption(this DialogObject dialog, string label)
        {
            return dialog.AddOption(label);
        }

        /// <summary>
        /// Adds an option that plays the reward ad named adName; when the ad reports it was watched, onWatched runs
        /// and the dialog closes unless isClose is false. customCancelCallBack runs if the ad is not watched to the
        /// end (the ad of this build always is).
        /// </summary>
        /// <param name="requirePlatform">The ad needs an ad platform of the store; the ads of this build always have one.</param>
        public static DialogObject AddAdOption(this DialogObject dialog, string label, string adName, Action onWatched, EnumEventType eventType = EnumEventType.None,
            bool isClose = true, Action customCancelCallBack = null, bool requirePlatform = false)
        {
            dialog.AddOptionButton(label, () => RewardAd.Play(adName, () =>
            {
                onWatched?.Invoke();
                if (isClose)
                {
                    dialog.Close();
                }
            }), eventType, false);
            return dialog;
        }

        /// <summary>
        /// Adds a count control (CountControlN: Sub, Value, Add) that starts at start and stays within min and max;
        /// Sub and Add move it by step. onValueChanged hears each new amount (not the start); onBeforeChange runs
        /// before each change, so that it can set the bounds first.
        /// </summary>
        public static DialogObject AddCountControl(this DialogObject dialog, long start, long min, long max, Action<long> onValueChanged, out CountControl countControl,
            int step = 1, Action onBeforeChange = null)
        {
            countControl = new CountControl();
            countControl.Build(dialog.AddNode("CountControl").transform, start, min, max, step, onValueChanged, onBeforeChange);
            return dialog;
        }

        /// <summary>The count control of an item's info (how many to buy, sell or use), as AddCountControl with step 1.</summary>
        public static DialogObject AddItemInfoCountControl(this DialogObject dialog, long itemInfoCount, long minCount, long maxCount, Action<long> onValueChange,
            out CountControl countControl)
        {
            return dialog.AddCountControl(itemInfoCount, minCount, maxCount, onValueChange, out countControl);
        }

        /// <summary>
        /// Adds an input field (InputN) holding text: setValueAct hears each change of its text, endEditAct the
        /// text when typing ends; placeholder shows while it is empty.
        /// </summary>
        public static DialogObject AddInputField(this DialogObject dialog, string text, out TMP_InputField inputField, Action<string> endEditAct = null,
            Action<string> setValueAct = null, string placeholder = "")
        {
            var node = dialog.AddNode("Input");
            inputField = node.AddComponent<TMP_InputField>();
            var placeholderNode = new GameObject("Placeholder", typeof(RectTransform));
            placeholderNode.transform.SetParent(node.transform, false);
            var placeholderText = placeholderNode.AddComponent<TextMeshProUGUI>();
            placeholderText.text = placeholder;
            inputField.placeholder = placeholderText;
            inputField.SetTextWithoutNotify(text);
            if (setValueAct != null)
            {
                inputField.onValueChanged.AddListener(value => setValueAct(value));
            }
            if (endEditAct != null)
            {
                inputField.onEndEdit.AddListener(value => endEditAct(value));
            }
            return dialog;
        }

        /// <summary>
        /// Adds a slider (SliderN) from min to max, in whole numbers when asked, at value; onValueChanged hears each
        /// new value, and once at the start when notifyAtStart.
        /// </summary>
        public static DialogObject AddSlider(this DialogObject dialog, float value, float min, float max, bool wholeNumbers, Action<float> onValueChanged,
            bool notifyAtStart = false)
        {
            var slider = dialog.AddNode("Slider").AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = wholeNumbers;
            slider.SetValueWithoutNotify(value);
            slider.onValueChanged.AddListener(v => onValueChanged(v));
            if (notifyAtStart)
            {
                onValueChanged(slider.value);
            }
            return dialog;
        }

        /// <summary>
        /// Puts the dialog in the game's dialog queue by priorityType; it comes up when its turn comes, sounding
        /// sfxAudio. callback runs when it closes.
        /// </summary>
        /// <param name="dialogFadeTimeColse">Whether the dialog fades out on a time; nothing fades in this build.</param>
        public static DialogObject Show(this DialogObject dialog, EnumDialogPriorityType priorityType = EnumDialogPriorityType.Normal, Action callback = null,
            EnumSfxAudio sfxAudio = EnumSfxAudio.Null, bool dialogFadeTimeColse = false)
        {
            dialog.Enqueue(priorityType, callback, sfxAudio);
            return dialog;
        }

        /// <summary>Adds the head of the stranger (RawImageN, filmed by the camera of this kind) right after the title and the images already there.</summary>
        public static DialogObject AddStrangerHeadRawImageAfterTitle(this DialogObject dialog, SpecificStrangerData stranger,
            EnumPlayerModelCamera camera = EnumPlayerModelCamera.StrangerHeadPortraitCamera)
        {
            var raw = AddRawImageAfterTitle(dialog);
            Film(ModelFactory.GetStrangerUIModel(stranger), camera, raw).Forget();
            return dialog;
        }

        /// <summary>Adds the head of the player (RawImageN, filmed by the camera of this kind) right after the title and the images already there.</summary>
        public static DialogObject AddPlayerHeadRawImageAfterTitle(this DialogObject dialog, LifePlayer player,
            EnumPlayerModelCamera camera = EnumPlayerModelCamera.UI_Head)
        {
            var raw = AddRawImageAfterTitle(dialog);
            Film(ModelFactory.GetUIModel(player), camera, raw).Forget();
            return dialog;
        }

        /// <summary>Adds the heads of the models (a RawImageN each, in order) right after the title and the images already there.</summary>
        public static DialogObject AddHeadRawImageAfterTitle(this DialogObject dialog, params Model3D.ModelData[] models)
        {
            foreach (var model in models)
            {
                CustomHelper.SetCameraRT(model, EnumPlayerModelCamera.UI_Head, AddRawImageAfterTitle(dialog));
            }
            return dialog;
        }

        /// <summary>Adds the portrait of the dead player (RawImageN) right after the title, for the news of a death.</summary>
        public static DialogObject AddDeadPhoto(this DialogObject dialog, LifePlayer dead)
        {
            var raw = AddRawImageAfterTitle(dialog);
            Film(ModelFactory.GetUIModel(dead), EnumPlayerModelCamera.Portrait, raw).Forget();
            return dialog;
        }

        /// <summary>Adds the head of the orphanage child (RawImageN) right after the title and the images already there.</summary>
        public static DialogObject AddAdoptChildHeadAfterTitle(this DialogObject dialog, AdoptChildData child)
        {
            var raw = AddRawImageAfterTitle(dialog);
            Film(ModelFactory.GetAdoptUIModel(child), EnumPlayerModelCamera.UI_Head, raw).Forget();
            return dialog;
        }

        /// <summary>Adds the orphanage child's card: age, looks and fondness, a text each.</summary>
        public static DialogObject AddAdoptChidItem(this DialogObject dialog, AdoptChildData child)
        {
            return dialog.AddText(string.Format(CoreMain.Loc.GS("[AdoptPanel.AgeFormat]"), child.Age))
                .AddText(string.Format(CoreMain.Loc.GS("[AdoptPanel.LooksFormat]"), child.Looks))
                .AddText(string.Format(CoreMain.Loc.GS("[AdoptPanel.LikeFormat]"), child.LikePercent));
        }

        /// <summary>
        /// Adds the choice of the family name (GenderToggleN: the toggles Father, on at first, and Mother, one of them
        /// on); onFather or onMother runs when that one is switched on.
        /// </summary>
        public static DialogObject AddGenderToggle(this DialogObject dialog, Action onFather, Action onMother)
        {
            var node = dialog.AddNode("GenderToggle");
            var group = node.AddComponent<ToggleGroup>();
            Toggle MakeToggle(string name, string label, Action onOn)
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(node.transform, false);
                var toggle = go.AddComponent<Toggle>();
                var text = new GameObject("Label", typeof(RectTransform));
                text.transform.SetParent(go.transform, false);
                text.AddComponent<TextMeshProUGUI>().text = label;
                toggle.group = group;
                toggle.onValueChanged.AddListener(on =>
                {
                    if (on)
                    {
                        onOn?.Invoke();
                    }
                });
                return toggle;
            }
            MakeToggle("Father", CoreMain.Loc.GS("[AdoptPanel.FatherLastName]"), onFather).SetIsOnWithoutNotify(true);
            MakeToggle("Mother", CoreMain.Loc.GS("[AdoptPanel.MotherLastName]"), onMother);
            return dialog;
        }

        /// <summary>Adds the list of wished-for things (DemandScroVN: a ScrollRect whose Viewport/Content the caller fills).</summary>
        public static DialogObject AddDemandScroVItem(this DialogObject dialog, out ScrollRect scrollRect)
        {
            var node = dialog.AddNode("DemandScroV");
            scrollRect = node.AddComponent<ScrollRect>();
            var viewport = new GameObject("Viewport", typeof(RectTransform));
            viewport.transform.SetParent(node.transform, false);
            var content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(viewport.transform, false);
            scrollRect.viewport = (RectTransform)viewport.transform;
            scrollRect.content = (RectTransform)content.transform;
            return dialog;
        }

        private static async UniTaskVoid Film(UniTask<Model3D.ModelData> loading, EnumPlayerModelCamera camera, RawImage raw)
        {
            CustomHelper.SetCameraRT(await loading, camera, raw);
        }

        private static RawImage AddRawImageAfterTitle(DialogObject dialog)
        {
            var node = dialog.AddNode("RawImage");
            node.transform.SetSiblingIndex(dialog.Title.transform.GetSiblingIndex() + dialog.ImagesAfterTitle + 1);
            dialog.ImagesAfterTitle++;
            return node.AddComponent<RawImage>();
        }

        private static TextMeshProUGUI AddTextNode(DialogObject dialog, string text)
        {
            var textMesh = dialog.AddNode("Text").AddComponent<TextMeshProUGUI>();
            textMesh.text = text;
            return textMesh;
        }

        private static void Shape(TextMeshProUGUI textMesh, TextAlignmentOptions alignment, float outlineWidth)
        {
            textMesh.alignment = alignment;
            if (outlineWidth > 0)
            {
                textMesh.rectTransform.sizeDelta = new Vector2(outlineWidth, textMesh.rectTransform.sizeDelta.y);
            }
        }

        private static Image AddImageAfterTitle(DialogObject dialog)
        {
            var node = dialog.AddNode("Image");
            node.transform.SetSiblingIndex(dialog.Title.transform.GetSiblingIndex() + dialog.ImagesAfterTitle + 1);
            dialog.ImagesAfterTitle++;
            return node.AddComponent<Image>();
        }

        private static Sprite Load(AssetReferenceSprite icon)
        {
            return icon != null && icon.RuntimeKeyIsValid() ? icon.LoadAssetAsync().WaitForCompletion() : null;
        }
    }
}
