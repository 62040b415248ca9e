/*
 * Shows a finished life's tombstone record: name, native place, children, mood and virtue bars, up
 * to five trophies, a life summary, a scrolling history list and a photo, with buttons for
 * talents, death review, a slide-up life record, sharing and closing. OnInit wires the fixed
 * buttons once. Each OnOpen resets curTombInfo and tombInfoStr, then either casts a LifeTombInfo
 * passed in as userData or loads the current player's record from the local DB, generating it if
 * absent. It may then prompt for a leaderboard name or upload the record, and finally calls
 * RefreshUI and fades the panel in.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static Wingjoy.Framework.Runtime.CoreMain;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeTrophy;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using SecondLife.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityExtension;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TombstoneCrystalBallPanel")]
    public class TombstoneCrystalBallPanel : UIFormBase
    {
        /// <summary>
        /// Filled by path lookup in InstallField rather than relying on inspector assignment alone.
        /// </summary>
        [SerializeField] private RawImage m_PhotoRawImage;
        [SerializeField] private TextMeshProUGUI m_NameLabelTextMeshProUGUI;
        [SerializeField] private Button m_GetTalentButton;
        [SerializeField] private Button m_DeathReviewButton;
        [SerializeField] private Button m_CloseButton;
        [SerializeField] private Button m_LifeExperienceButtonButton;
        [SerializeField] private Image m_MoodFillImage;
        [SerializeField] private Image m_VirtueFillImage;
        [SerializeField] private TextMeshProUGUI m_DescTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_NativePlaceLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_SpouseLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ChildrenLabelTextMeshProUGUI;
        [SerializeField] private ScrollRect m_TrophysScrollRect;
        [SerializeField] private RectTransform m_TrophysNothingRectTransform;
        [SerializeField] private RectTransform m_LifeRecordBgTopRectTransform;
        [SerializeField] private RectTransform m_LifeRecordRectTransform;
        [SerializeField] private Button m_Bg1Button;
        [SerializeField] private LoopVerticalScrollRect m_HistoryRecordLoopVerticalScrollRect;
        [SerializeField] private RectTransform m_LifeRecordBgDownRectTransform;
        [SerializeField] private Button m_ReturnButton;
        /// <summary>
        ///  当前的吊坠信息
        /// </summary>
        private LifeTombInfo curTombInfo;
        /// <summary>
        /// 奖杯格子
        /// </summary>
        public GameObject trophyItem;
        /// <summary>
        /// Each widget is found by a fixed hierarchy path under the form's transform, so renaming
        /// or moving a child makes Find return null and GetComponent throw. LifeRecordBgTop,
        /// LifeRecord and LifeRecordBgDown sit beside Root, not under it; together they form the
        /// slide-up record overlay.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PhotoRawImage = Transform.Find("Root/Photo").GetComponent<RawImage>();
            m_NameLabelTextMeshProUGUI = Transform.Find("Root/Photo/NameBg/NameLabel").GetComponent<TextMeshProUGUI>();
            m_GetTalentButton = Transform.Find("Root/GetTalent").GetComponent<Button>();
            m_DeathReviewButton = Transform.Find("Root/DeathReview").GetComponent<Button>();
            m_CloseButton = Transform.Find("Root/Close").GetComponent<Button>();
            m_LifeExperienceButtonButton = Transform.Find("Root/LifeExperienceButton").GetComponent<Button>();
            m_MoodFillImage = Transform.Find("Root/Info/Mood/Bottom/MoodFill").GetComponent<Image>();
            m_VirtueFillImage = Transform.Find("Root/Info/Virtue/Bottom/VirtueFill").GetComponent<Image>();
            m_DescTextMeshProUGUI = Transform.Find("Root/Info/Scroll/Viewport/Content/Desc").GetComponent<TextMeshProUGUI>();
            m_NativePlaceLabelTextMeshProUGUI = Transform.Find("Root/Info/NativePlaceLabel").GetComponent<TextMeshProUGUI>();
            m_SpouseLabelTextMeshProUGUI = Transform.Find("Root/Info/SpouseLabel").GetComponent<TextMeshProUGUI>();
            m_ChildrenLabelTextMeshProUGUI = Transform.Find("Root/Info/ChildrenLabel").GetComponent<TextMeshProUGUI>();
            m_TrophysScrollRect = Transform.Find("Root/Trophys").GetComponent<ScrollRect>();
            m_TrophysNothingRectTransform = Transform.Find("Root/Trophys/TrophysNothing").GetComponent<RectTransform>();
            m_LifeRecordBgTopRectTransform = Transform.Find("LifeRecordBgTop").GetComponent<RectTransform>();
            m_LifeRecordRectTransform = Transform.Find("LifeRecord").GetComponent<RectTransform>();
            m_Bg1Button = Transform.Find("LifeRecord/Bg1").GetComponent<Button>();
            m_HistoryRecordLoopVerticalScrollRect = Transform.Find("LifeRecord/HistoryRecord").GetComponent<LoopVerticalScrollRect>();
            m_LifeRecordBgDownRectTransform = Transform.Find("LifeRecordBgDown").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("LifeRecordBgDown/Return").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-UI group overrides only forward to the base class.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        string firstSpace => "<color=#FFFFFF00>jayw</color>";
        /// <summary>
        /// JSON of the current player's record as read from or written to the DB. It stays empty
        /// when a record comes in through userData, and RefreshUI uses that to choose the photo
        /// source.
        /// </summary>
        string tombInfoStr = string.Empty;
        /// <summary>
        /// Registers listeners that persist across openings. The talent button is left out because
        /// its handler depends on the unlock state, which OnOpen checks each time. Closing closes
        /// this form and opens MainCanvasPanel in Cover mode.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Template loaded once here and cloned for each trophy in RefreshUI.
            trophyItem = DatabaseSet.GetAsset<GameObject>("TrophyItem");
            m_CloseButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this, null, null, false, false);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.Cover, null, null);
            }, GameObject);
            m_DeathReviewButton.AddOpenPanelButtonListener(() => CoreHotFix.UI.Open<DeathReviewPanel>(OpenMode.TopSwitch, null, null), GameObject);
            // 初心之径按钮
            OnLifeExperienceButton();
            // 分享按钮
            OnShare();
        }

        /// <summary>
        /// Order matters: curTombInfo must be set before RefreshUI reads it. UploadSelfData, when
        /// called here, rewrites tombInfoStr before its first await, so RefreshUI already sees the
        /// updated string.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Reset so a record or JSON string from an earlier opening cannot carry over.
            curTombInfo = null;
            tombInfoStr = string.Empty;
            bool needUpload = false;
            string keyInDB = string.Empty;
            // The talent listener is re-added on every open, so old handlers are removed first;
            // otherwise one click would run several of them.
            m_GetTalentButton.onClick.RemoveAllListeners();
            // Unlocked opens TalentPanel; locked shows a dialog saying the talent system is not
            // yet unlocked.
            if (App.Make<UnlockData>().UnLockTalent)
            {
                m_GetTalentButton.AddOpenPanelButtonListener(() => CoreHotFix.UI.Open<TalentPanel>(OpenMode.TopSwitch, null, null), GameObject);
            }
            else
            {
                m_GetTalentButton.AddBtnListenerWithAudio(() =>
                {
                    DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                            .SetTitle("获取天赋")
                            .AddText("您还未解锁天赋系统，无法获取天赋")
                            .Show();
                });
            }
            // A record supplied by the caller is shown without the talent and death review
            // buttons, and is never prompted for or uploaded below.
            if (userData != null)
            {
                m_GetTalentButton.gameObject.SetActive(false);
                m_DeathReviewButton.gameObject.SetActive(false);
                curTombInfo = (LifeTombInfo)userData;
                // Closes the panel and shows an error dialog when no record data is available.
                if (curTombInfo == null)
                {
                    CoreHotFix.UI.Close(this, null, null, false, false);
                    DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                        .SetTitle("异常")
                        .AddText("存档无数据！")
                        .Show();
                }
            }
            else
            {
                m_GetTalentButton.gameObject.SetActive(true);
                m_DeathReviewButton.gameObject.SetActive(true);
                // DB key is full name and age joined by '&'; for example "Ann" aged 80 gives
                // "Ann&80".
                keyInDB = LifePlayer.SelfPlayer.FullName + "&" + LifePlayer.SelfPlayer.Age.Value;

                tombInfoStr = LifeWeekOrderHelper.GetValueInDB(keyInDB);
                if (!string.IsNullOrEmpty(tombInfoStr))
                {
                    Debug.Log("存档长度：" + tombInfoStr.Length);
                    curTombInfo = JsonConvert.DeserializeObject<LifeTombInfo>(tombInfoStr, ServerHelper.ServerJsonSetting);
                    // Upload is needed only when the stored record is not yet flagged as uploaded.
                    needUpload = !curTombInfo.RecordUploaded;
                }
                else
                {
                    // 在极端情况下，墓碑出现之前没保存成功的情况
                    LifePlayer.SelfPlayer.GenerateTombInfo();
                    // Re-reads the same key after generation, relying on GenerateTombInfo having
                    // stored the record under keyInDB.
                    tombInfoStr = LifeWeekOrderHelper.GetValueInDB(keyInDB);
                    curTombInfo = JsonConvert.DeserializeObject<LifeTombInfo>(tombInfoStr, ServerHelper.ServerJsonSetting);
                    needUpload = !curTombInfo.RecordUploaded;
                }
            }

            if (userData == null)
            {
                // The EnterTombstone flag is 0 only on the first visit. That visit sets it to 1
                // and goes through the name prompt, which uploads regardless of needUpload. Later
                // visits upload only when needUpload is true.
                if (PlayerPrefs.GetInt("EnterTombstone", 0) == 0)
                {
                    PlayerPrefs.SetInt("EnterTombstone", 1);
                    ShowInputSaveName(keyInDB);
                }
                else
                {
                    if (needUpload)
                    {
                        UploadSelfData(curTombInfo, keyInDB);
                    }
                }
            }

            // The share button is re-shown on each open.
            Transform.Find("Root/Share").gameObject.SetActive(true);

            RefreshUI();

            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Returns the record overlay to its hidden state at local y -498 and clears the photo, so
        /// the next opening starts collapsed with no stale picture.
        /// </summary>
        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
            m_LifeRecordRectTransform.localPosition = new Vector3(0, -498, 0);
            m_LifeRecordBgDownRectTransform.gameObject.SetActive(false);
            m_LifeRecordRectTransform.gameObject.SetActive(false);
            m_LifeRecordBgTopRectTransform.gameObject.SetActive(false);
            m_PhotoRawImage.texture = null;
        }

        // 上传数据
        private async void UploadSelfData(LifeTombInfo tombInfo, string key)
        {
            //从 PlayerPrefs 中获取用户设置的昵称。如果未设置过昵称，则默认为 "12345678"。
            string saveName = PlayerPrefs.GetString("PlaySaveName", "12345678");

            if(saveName != "12345678")
            {
                tombInfo.SaveName = saveName;
            }

            // The flag is set before serializing, so the DB copy is marked uploaded as soon as it
            // is written. The next open will not upload again, whatever the server call returns.
            tombInfo.RecordUploaded = true;

            //将JSON数据存储到数据库中
            LifeWeekOrderHelper.UpdateValueInDB(key, tombInfoStr = JsonConvert.SerializeObject(tombInfo, ServerHelper.ServerJsonSetting));

            //异步调用 ServerHelper.UploadData 方法，将 tombInfoStr 上传到服务器。
            await ServerHelper.UploadData(tombInfoStr);
        }

        /// <summary>
        /// Trophy icons are awaited one after another before the summary, history and photo are
        /// filled. Those parts therefore appear only once every icon has loaded.
        /// </summary>
        private async void RefreshUI()
        {
            m_NameLabelTextMeshProUGUI.text = curTombInfo.Name;

            m_NativePlaceLabelTextMeshProUGUI.text = curTombInfo.NativePlace;
            // Spouse is always shown as "无" here, whatever the record holds.
            m_SpouseLabelTextMeshProUGUI.text = "无";
            if(curTombInfo.ChildrenName.Count <= 0)
            {
                m_ChildrenLabelTextMeshProUGUI.text = "无";
            }
            else
            {
                m_ChildrenLabelTextMeshProUGUI.text = string.Empty;
                for (int i = 0; i < curTombInfo.ChildrenName.Count; i++)
                {
                    // At most nine names are shown. With 12 children, indexes 0 to 8 are appended,
                    // each followed by a space, and at index 9 "..." is added and the loop stops.
                    if (i > 8)
                    {
                        m_ChildrenLabelTextMeshProUGUI.text += "...";
                        break;
                    }
                    m_ChildrenLabelTextMeshProUGUI.text += (curTombInfo.ChildrenName[i] + " ");
                }
            }

            // If Mood is an integer, the 1f forces float division, so 75 gives 0.75 rather than 0.
            // Image.fillAmount clamps the result to the range 0 to 1.
            m_MoodFillImage.fillAmount = (curTombInfo.Mood * 1f / 100);
            m_VirtueFillImage.fillAmount = (curTombInfo.Virtue * 1f / 100);

            // Old trophy cells are destroyed and the "nothing" placeholder is shown; it is hidden
            // again as soon as one trophy cell is added.
            m_TrophysScrollRect.content.ClearChilds();
            m_TrophysNothingRectTransform.gameObject.SetActive(true);
            foreach (var trophy in ConverHoldTrophies())
            {
                //将trophyItem成为奖杯滚动UI的子节点
                GameObject go = UnityEngine.Object.Instantiate(trophyItem, m_TrophysScrollRect.content);
                // Icon is loaded at 200x200 into the cloned cell's Image before its name label is
                // set.
                await trophy.Icon.LoadSprite(go.transform.GetComponent<Image>(), new Vector2(200, 200), null, default, this);
                go.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = trophy.Name;
                m_TrophysNothingRectTransform.gameObject.SetActive(false);
            }

            m_DescTextMeshProUGUI.text = curTombInfo.LifeSummary;

            // The history list is sized from the static LifeTombInfo.StaticHistoryRecord, not from
            // curTombInfo.
            GenerateAllRecords();
            Texture2D iDPhoto = null;
            Color defaultColor = m_PhotoRawImage.color;
            // Photo is hidden with zero alpha until a texture is ready.
            m_PhotoRawImage.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0);
            bool loadPhotoSuc = false;
            // A non-empty tombInfoStr only comes from the DB path for the current player, which
            // uses the stored ID photo. Records passed in through userData are rendered from their
            // avatar and cloth instead.
            if (tombInfoStr != null && tombInfoStr != "" && tombInfoStr != string.Empty)
            {
                UniTask<Texture2D> uniTask = App.Make<PhotoHelper>().GetIDPhoto(EnumIDPhotoType.InLifeWeekOrder);
                // Status is read before awaiting. A task that already finished restores full alpha
                // at once and skips the fade; otherwise the photo fades in after the await below.
                loadPhotoSuc = uniTask.Status == UniTaskStatus.Succeeded;
                if (loadPhotoSuc)
                    m_PhotoRawImage.color = defaultColor;
                iDPhoto = await uniTask;
            }
            else
            {
                SecondLife.Data.LifePlayer.ClothData clothData;
                // Career clothing is swapped for a shop outfit chosen by the avatar's life stage
                // and gender.
                if (curTombInfo.Cloth.IsCareerCloth)
                {
                    //临时解决，以便新小孩可以显示婚纱或者西装
                    clothData = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(curTombInfo.Avatar.LifeStage, curTombInfo.Avatar.Gender);
                }
                else
                {
                    clothData = curTombInfo.Cloth;
                }
                var task = App.Make<PhotoHelper>().GetPhotoFromAvatarAndCloth(curTombInfo.Avatar, clothData,
                    m_PhotoRawImage);
                loadPhotoSuc = task.Status == UniTaskStatus.Succeeded;
                if (loadPhotoSuc)
                    m_PhotoRawImage.color = defaultColor;
                iDPhoto = await task;
            }
            // The awaits above may outlast the panel's visibility. An inactive photo only gets its
            // color restored, with no texture or fade.
            if (m_PhotoRawImage != null)
            {
                if (m_PhotoRawImage.gameObject.activeInHierarchy)
                {
                    if (iDPhoto != null)
                        m_PhotoRawImage.texture = iDPhoto;
                    if (!loadPhotoSuc)
                        await m_PhotoRawImage.DOFade(1, 0.5f);
                }
                else
                {
                    m_PhotoRawImage.color = defaultColor;
                }
            }
        }
        // 获取吊坠中的奖杯信息并写到列表中
        List<Trophy> ConverHoldTrophies()
        {
            // Builds the trophy list shown in RefreshUI.
            var trophyDatabase = DatabaseSet.GetDatabase<TrophyDatabase>();
            // When CustomHelper.DebugClose is false, the database's test trophies are returned
            // instead of the record's own.
            if (!CustomHelper.DebugClose)
            {
                return trophyDatabase.GetTestData();
            }
            List<Trophy> trophies = new List<Trophy>();
            foreach (var trophy in curTombInfo.TrophyGuids)
            {
                // GUIDs with no matching trophy in the database are skipped.
                var match = trophyDatabase.Trophies.Find(o => o.GUID == trophy);
                if (match != null)
                {
                    trophies.Add(match);
                }
            }
            // Sorts with Trophy's own comparison and keeps the first five; eight matches give five
            // entries.
            trophies.Sort();
            if (trophies.Count > 5)
            {
                List<Trophy> nowTrophies = new List<Trophy>();
                for (int i = 0; i < 5; i++)
                {
                    nowTrophies.Add(trophies[i]);
                }
                return nowTrophies;
            }
            return trophies;
        }

        /// <summary>
        /// Wires the record overlay: the open button shows all three parts and slides LifeRecord up
        /// to anchored y 1452. The return button slides it back to 461 and hides the parts.
        /// </summary>
        private void OnLifeExperienceButton()
        {
            m_LifeExperienceButtonButton.AddListenerWithAudio(
                () =>
                {
                    m_LifeRecordBgDownRectTransform.gameObject.SetActive(true);
                    m_LifeRecordRectTransform.gameObject.SetActive(true);
                    m_LifeRecordBgTopRectTransform.gameObject.SetActive(true);
                    // Forget runs the tween without blocking the click handler.
                    m_LifeRecordRectTransform.DOAnchorPosY(1452, 0.5f).SetEase(Ease.InOutCubic).ToUniTask().Forget();
                }
            );
            m_ReturnButton.AddListenerWithAudio(async () =>
               {
                   // Parts are hidden only after the slide finishes, so the overlay stays visible
                   // while it moves.
                   await m_LifeRecordRectTransform.DOAnchorPosY(461, 0.5f).SetEase(Ease.InOutCubic);
                   m_LifeRecordBgDownRectTransform.gameObject.SetActive(false);
                   m_LifeRecordRectTransform.gameObject.SetActive(false);
                   m_LifeRecordBgTopRectTransform.gameObject.SetActive(false);
               }
            );
        }

        /// <summary>
        /// RefillCells is called only for a non-empty list. EndDrag is assigned rather than added
        /// to, so repeated calls leave a single handler.
        /// </summary>
        private void GenerateAllRecords(int age = -1)
        {
            m_HistoryRecordLoopVerticalScrollRect.totalCount = LifeTombInfo.StaticHistoryRecord.Count;
            if (LifeTombInfo.StaticHistoryRecord.Count > 0)
            {
                m_HistoryRecordLoopVerticalScrollRect.RefillCells();
            }
            m_HistoryRecordLoopVerticalScrollRect.EndDrag = HistoryScrollValueChanged;
        }
        /// <summary>
        /// Every child in the list's content must carry LoopScrollTombstoneHistoryIndex, or
        /// GetComponent returns null and the call throws.
        /// </summary>
        private void HistoryScrollValueChanged()
        {
            foreach (Transform child in m_HistoryRecordLoopVerticalScrollRect.content.GetChildren())
            {
                child.GetComponent<LoopScrollTombstoneHistoryIndex>().ShakeSticker();
            }
        }

        /// <summary>
        /// A stored name skips the prompt and uploads at once. Otherwise a dialog asks for a name,
        /// pre-filled with the player's full name. OK saves and uploads a valid name; an invalid
        /// one has already shown its error, and the prompt is reopened.
        /// </summary>
        private void ShowInputSaveName(string tombKey)
        {
            if (PlayerPrefs.GetString("PlaySaveName", "12345678") != "12345678")
            {
                UploadSelfData(curTombInfo, tombKey);
                return;
            }
            string resultName = string.Empty;

            DialogFactory.Dialog(EnumDialogType.OkCancel)
                .SetTitle("排行榜记录")
                .AddText("您的排行榜记录名称为:")
                .AddInputField(string.Empty, out TMP_InputField inputField, null, (str) => resultName = str)
                .AddOption(SecondLife.Definition.ConstantVariable.Constant.LocStr.OK, () =>
                {
                    if (CheckInput(inputField.text))
                    {
                        PlayerPrefs.SetString("PlaySaveName", inputField.text);
                        UploadSelfData(curTombInfo, tombKey);
                    }
                    else
                    {
                        ShowInputSaveName(tombKey);
                    }
                })
                .Show(EnumDialogPriorityType.Popup, null, EnumSfxAudio.CommonPopup, false);
            // Set after Show, using the field handed out by AddInputField.
            inputField.text = LifePlayer.SelfPlayer.FullName;
        }

        /// <summary>
        /// Checks run in order: empty, illegal characters, sensitive words, length. The first
        /// failure shows its own dialog and returns false; for example "abcdefgh" passes the first
        /// three and fails on length 8.
        /// </summary>
        private bool CheckInput(string name)
        {
            string dialogTitle = "排行榜记录";
            if (string.IsNullOrEmpty(name))
            {
                DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                    .SetTitle(dialogTitle)
                    .AddText(Loc.GS("[Pet.ChangeNameTip]"))
                    .Show();
                return false;
            }
            if (!CustomHelper.NoIllegalCharacterCheck(name))
            {
                DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                    .SetTitle(dialogTitle)
                    .AddText(Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return false;
            }
            // The filter masks sensitive words with '*', and any '*' in its result rejects the
            // name.
            if (SensitiveWordFilterHelper.Filter(name, '*', false).Contains("*"))
            {
                DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                    .SetTitle(dialogTitle)
                    .AddText(Loc.GS("[Pet.ChangeNameInvild]"))
                    .Show();
                return false;
            }

            if (name.Length > 7)
            {
                DialogFactory.Dialog(EnumDialogType.OkOnlySign)
                    .SetTitle(dialogTitle)
                    .AddText(@"最多7个字符!")
                    .Show();
                return false;
            }
            return true;
        }

        /// <summary>
        /// The share button is looked up by path; after a share ShareEnd runs.
        /// </summary>
        private void OnShare()
        {
            Transform.Find("Root/Share").GetComponent<Button>().AddListenerWithAudio(
                () =>
                {
                    ShareHelper.ShareScreenCapture(ShareHelper.ShareDefaultString, "", "分享当代人生", ShareEnd);
                }
            );
        }

        /// <summary>
        /// Grants 5 diamonds at most once per day by storing the day of the year. If the stored day
        /// equals today, it returns early. A missing or unparsable value fails TryParse, so the
        /// first share is rewarded.
        /// </summary>
        void ShareEnd()
        {
            //分享增加5钻,每天只有一次机会
            string lastShareDate = LifeWeekOrderHelper.GetValueInDB("LastShareDate");
            int today = System.DateTime.Now.DayOfYear;
            long lastDate;
            if (long.TryParse(lastShareDate, out lastDate))
            {
                if (lastDate == today) return;
            }
            App.Make<AchivementTaskCenter>().ChangeDiamondNum(5);
            LifeWeekOrderHelper.UpdateValueInDB("LastShareDate", today.ToString());
        }
    }
}
