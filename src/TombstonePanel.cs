/*
 * Shows the tombstone summary of a finished life, either the current player's own record or one
 * passed in through userData from history. OnInit wires the close, death-review, life-record and
 * share buttons once. OnOpen picks the LifeTombInfo, from userData or from the key-value store
 * under the player's name and age, creating it when absent, then decides whether to ask for a
 * leaderboard name or upload, and calls RefreshUI. RefreshUI fills the info rows, mood and virtue
 * bars, trophies, summary, history list and photo. curTombInfo and tombInfoStr are reset on each
 * open and shared by these steps, and InstallField binds the serialized fields by hierarchy path.
 */
namespace HotFixUIForm
{
    using Wingjoy.Framework.Runtime.UI;
    using UnityEngine.UI;
    using TMPro;
    using UnityEngine;
    using CatLib;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using Wingjoy.Framework.Runtime.HotFix;
    using UnityEngine.AddressableAssets;
    using System.Collections.Generic;
    using SecondLife.Game.LifeTrophy;
    using SecondLife.Game.LifeDatabase;
    using Wingjoy.Framework.Runtime;
    using System;
    using SecondLife.Game.LifeDeathReview;
    using SecondLife.Helper;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeDialog;
    using SecondLife;
    using Newtonsoft.Json;
    using SecondLife.Data;
    using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;
    using static Wingjoy.Framework.Runtime.CoreMain;
    using SecondLife.Data.AchievementTask;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeWeekOrder;
    using SecondLife.UI;
    using DG.Tweening;
    using Cysharp.Threading.Tasks;
    using UnityExtension;

    [UIPrefabName(Name = "TombstonePanel")]
    public class TombstonePanel : UIFormBase
    {

        /// <summary>
        /// Tomb record being displayed; set in OnOpen before RefreshUI reads it, so RefreshUI must
        /// not run without OnOpen having assigned it.
        /// </summary>
        private LifeTombInfo curTombInfo;



        [SerializeField]
        private RawImage m_PhotoRawImage;

        [SerializeField]
        private TextMeshProUGUI m_NameLabelTextMeshProUGUI;

        [SerializeField]
        private RectTransform m_ItemRootRectTransform;

        [SerializeField]
        private Image m_MoodFillImage;

        [SerializeField]
        private Image m_VirtueFillImage;

        [SerializeField]
        private TextMeshProUGUI m_DescTextMeshProUGUI;

        [SerializeField]
        private ScrollRect m_TrophysScrollRect;

        [SerializeField]
        private Button m_GetTalentButton;

        [SerializeField]
        private Button m_DeathReviewButton;

        [SerializeField]
        private Button m_CloseButton;

        [SerializeField]
        private Button m_LifeExperienceButtonButton;

        [SerializeField]
        private RectTransform m_InfoItemRectTransform;

        [SerializeField]
        private TextMeshProUGUI m_LabelTextMeshProUGUI;

        [SerializeField]
        private RectTransform m_TrophyItemRectTransform;

        [SerializeField]
        private RectTransform m_LifeRecordBgTopRectTransform;


        [SerializeField]
        private RectTransform m_LifeRecordRectTransform;

        [SerializeField]
        private Button m_Bg1Button;

        [SerializeField]
        private LoopVerticalScrollRect m_HistoryRecordLoopVerticalScrollRect;


        [SerializeField]
        private RectTransform m_LifeRecordBgDownRectTransform;

        [SerializeField]
        private Button m_ReturnButton;

        private string firstSpace { get { return "<color=#FFFFFF00>abcd</color>"; } }
        

        /// <summary>
        /// Runs once per panel instance, so listeners added here persist across opens; per-open
        /// listeners such as the talent button are handled in OnOpen instead.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            CustomHelper.AddReturnListenerWithAudio(m_CloseButton, () =>
            {
                // Closing this panel is followed by opening the main canvas in Cover mode, so the
                // close button always lands the player back on the main screen.
                CoreHotFix.UI.Close(this);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.Cover);
            }, this.GameObject);

            CustomHelper.AddOpenPanelButtonListener(m_DeathReviewButton, () =>
            {

                CoreHotFix.UI.Open<DeathReviewPanel>(OpenMode.TopSwitch);



            }, this.GameObject, EnumSfxAudio.UI_SFX_button_1);

            // Life-record slide-in/out and share buttons are registered here once rather than per
            // open.
            OnLifeExperienceButton();
            OnShare();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // Both shared fields are cleared first so a history open never reuses the previous
            // open's stored JSON, which would change how RefreshUI obtains the photo.
            curTombInfo = null;
            tombInfoStr = string.Empty;


            // The talent button listener is attached on each open, not once in OnInit, because the
            // unlock state can change between opens; the previous open's listener is removed first.
            m_GetTalentButton.onClick.RemoveAllListeners();
            if (App.Make<UnlockData>().UnLockTalent)
            {
                CustomHelper.AddOpenPanelButtonListener(m_GetTalentButton, () =>
                {

                    CoreHotFix.UI.Open<TalentPanel>(OpenMode.TopSwitch);

                }, this.GameObject,EnumSfxAudio.UI_SFX_button_1);

            }
            else
            {
                CustomHelper.AddBtnListenerWithAudio(m_GetTalentButton, () =>
                {
                    DialogFactory
                       .Dialog()
                       .SetTitle("获取天赋")
                       .AddText("您还未解锁天赋系统，无法获取天赋")
                       .Show(EnumDialogPriorityType.UI);
                },EnumSfxAudio.UI_SFX_button_1);
            }



            bool needUpload = false;
            string tombKey = string.Empty;

            // A non-null userData means a history tomb: talent and death-review buttons are hidden
            // and tombInfoStr stays empty, so no leaderboard prompt or upload happens.
            if (userData != null)//查看历史记录里面的墓碑  不弹提示和排行榜
            {
                m_GetTalentButton.gameObject.SetActive(false);
                m_DeathReviewButton.gameObject.SetActive(false);

                curTombInfo = (LifeTombInfo)userData;
                if (curTombInfo == null)
                {
                    CoreHotFix.UI.Close(this);

                    DialogFactory
                               .Dialog()
                               .SetTitle("异常")
                               .AddText("存档无数据！")
                               .Show(EnumDialogPriorityType.UI);
                }

            }
            else
            {
                m_GetTalentButton.gameObject.SetActive(true);
                m_DeathReviewButton.gameObject.SetActive(true);

                // Store key is the full name, an ampersand and the age, e.g. full name "A B" at
                // age 80 gives "A B&80"; the same key is passed on to the upload.
                tombKey = LifePlayer.SelfPlayer.FullName + "&" + LifePlayer.SelfPlayer.Age.Value.ToString();
                tombInfoStr = LifeWeekOrderHelper.GetValueInDB(tombKey);
                if (!string.IsNullOrEmpty(tombInfoStr))
                {
                    Debug.Log("存档长度：" + tombInfoStr.Length);
                    curTombInfo = JsonConvert.DeserializeObject<LifeTombInfo>(tombInfoStr, ServerHelper.ServerJsonSetting);
                    // needUpload is true only while the stored record has not yet been marked as
                    // uploaded, so each record is sent at most once through this path.
                    needUpload = !curTombInfo.RecordUploaded;
                }
                else
                {
                    // When nothing is stored yet the record is generated and then read back under
                    // the same key; the deserialization below depends on GenerateTombInfo having
                    // written that key.
                    LifePlayer.SelfPlayer.GenerateTombInfo();
                    tombInfoStr = LifeWeekOrderHelper.GetValueInDB(tombKey);
                    curTombInfo = JsonConvert.DeserializeObject<LifeTombInfo>(tombInfoStr, ServerHelper.ServerJsonSetting);
                    needUpload = !curTombInfo.RecordUploaded;
                }

            }

            if (userData == null)
            {
                // The first visit ever sets the flag and goes to the name dialog instead of the
                // needUpload check; that dialog path uploads once a valid name is saved, whether
                // or not needUpload was true.
                if (PlayerPrefs.GetInt("EnterTombstone", 0) == 0)
                {
                    PlayerPrefs.SetInt("EnterTombstone", 1);
                    ShowInputSaveName(tombKey);
                }
                else
                {
                    if (needUpload)
                    {
                        UploadSelfData(curTombInfo, tombKey);
                    }
                }



            }

            // RefreshUI is async void and is not awaited, so the fade-in below runs while trophy
            // icons and the photo are still loading.
            RefreshUI();


            // The share button is re-activated on every open.
            Transform.Find("Root/Share").gameObject.SetActive(true);

            // 界面打开动画
            await SecondLife.Helper.UIAnim.ShowFade(GameObject);

        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);

            // Returns the life-record sheet to its hidden position and hides it with both
            // backgrounds, so the next open starts with it closed; the photo texture is dropped so
            // a stale image cannot show before the new one loads.
            m_LifeRecordRectTransform.localPosition = new Vector3(0, -498);
            m_LifeRecordBgDownRectTransform.gameObject.SetActive(false);
            m_LifeRecordRectTransform.gameObject.SetActive(false);
            m_LifeRecordBgTopRectTransform.gameObject.SetActive(false);
            m_PhotoRawImage.texture = null;

        }

        /// <summary>
        /// Serialized JSON of the current record; non-empty only for the player's own tomb, and
        /// RefreshUI uses that to choose the stored ID photo over building one from avatar and
        /// cloth.
        /// </summary>
        private string tombInfoStr = string.Empty;
        private async void UploadSelfData(LifeTombInfo tombInfo, string key)
        {
            // The default value acts as a sentinel for no saved leaderboard name; only a real
            // saved name overwrites SaveName.
            string saveName = PlayerPrefs.GetString("PlaySaveName", "12345678");
            if (saveName != "12345678")
            {
                tombInfo.SaveName = saveName;
            }

            // The uploaded flag is set and persisted before the network upload, so the next open
            // sees RecordUploaded true and does not send it again.
            tombInfo.RecordUploaded = true;
            // tombInfoStr is reassigned to the fresh JSON here, and that same string is what gets
            // uploaded.
            LifeWeekOrderHelper.UpdateValueInDB(key, tombInfoStr = JsonConvert.SerializeObject(tombInfo, ServerHelper.ServerJsonSetting));
           
            await ServerHelper.UploadData(tombInfoStr);
        }

        private async void RefreshUI()
        {

            m_NameLabelTextMeshProUGUI.text = curTombInfo.Name;

            // Old rows are cleared before rebuilding so reopening the panel does not duplicate
            // them.
            SecondLife.Helper.CustomHelper.ClearChilds(m_ItemRootRectTransform);
            GenerateInfoItem(Loc.GS("[TombstonePanel.NativePlace]"), curTombInfo.NativePlace);
            for (int i = 0; i < curTombInfo.ChildrenName.Count; i++)
            {
                // Only the first child row carries the kids tag; e.g. three children give rows
                // tagged "Kids", "", "" with one name each, and zero children add no rows.
                GenerateInfoItem((i == 0 ? Loc.GS("[TombstonePanel.Kids]") : ""), curTombInfo.ChildrenName[i]);
            }


            // Mood and virtue map linearly to the bar fill, e.g. Mood 75 gives 0.75; Unity's Image
            // clamps fillAmount to the 0..1 range.
            m_MoodFillImage.fillAmount = (curTombInfo.Mood * 1f) / 100f;
            m_VirtueFillImage.fillAmount = (curTombInfo.Virtue * 1f) / 100f;

            SecondLife.Helper.CustomHelper.ClearChilds(m_TrophysScrollRect.content);
            List<Trophy> holdTrophies = ConverHoldTrophies();
            // Icons load one at a time and each load is awaited, so the description, history list
            // and photo below are set only after every trophy icon has finished loading.
            foreach (Trophy holdTrophy in holdTrophies)
            {
                RectTransform newTrophyItemRectTransform = GameObject.Instantiate(m_TrophyItemRectTransform, m_TrophysScrollRect.content);
                await holdTrophy.Icon.LoadSprite(newTrophyItemRectTransform.Find("Icon").GetComponent<Image>(), new Vector2(200, 200), null);
                newTrophyItemRectTransform.Find("Name").GetComponent<TextMeshProUGUI>().text = holdTrophy.Name;
            }
            m_DescTextMeshProUGUI.text = curTombInfo.LifeSummary;


            GenerateAllRecords();
            Texture2D im = null;

            var tempColor = m_PhotoRawImage.color;
            // The photo starts fully transparent and is shown either instantly or by a fade,
            // depending on whether the load finished synchronously.
            m_PhotoRawImage.color = new Color(tempColor.r, tempColor.g, tempColor.b, 0);
            bool needExecuteComplete = false;

            // Own tomb: the stored tomb ID photo is used. History tomb (empty tombInfoStr): a
            // photo is built from the record's avatar and cloth.
            if (!string.IsNullOrEmpty(tombInfoStr))
            {
                var task = App.Make<PhotoHelper>().GetIDPhoto(EnumIDPhotoType.Tomb);
                // A task already Succeeded means the photo was available immediately, so alpha is
                // restored now and the fade below is skipped.
                needExecuteComplete = task.Status == Cysharp.Threading.Tasks.UniTaskStatus.Succeeded;

                if (needExecuteComplete)
                {
                    m_PhotoRawImage.color = tempColor;
                }

                im = await task;
            }
            else
            {
                if (curTombInfo.Cloth.IsCareerCloth)
                {
                    // For a career outfit a cloth-shop lookup by the avatar's life stage and
                    // gender is run and its result discarded before the photo is generated.
                    _ = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(curTombInfo.Avatar.LifeStage, curTombInfo.Avatar.Gender, 0, 0);
                }

                // 生成照片
                var task = App.Make<PhotoHelper>().GetPhotoFromAvatarAndCloth(curTombInfo.Avatar, curTombInfo.Cloth, m_PhotoRawImage);
                needExecuteComplete = task.Status == Cysharp.Threading.Tasks.UniTaskStatus.Succeeded;
                if (needExecuteComplete)
                {
                    m_PhotoRawImage.color = tempColor;
                }

                im = await task;

            }


            // After the await the panel may have been closed or hidden; a visible image gets the
            // texture and, if not already shown, a 0.5 second fade to full alpha, while a hidden
            // one just has its alpha restored.
            if (m_PhotoRawImage != null)
            {
                if (m_PhotoRawImage.gameObject.activeInHierarchy)
                {
                    if (im != null)
                        m_PhotoRawImage.texture = im;


                    if (!needExecuteComplete)
                    {
                        await m_PhotoRawImage.DOFade(1, 0.5f);
                    }

  
                }
                else
                {
                    m_PhotoRawImage.color = tempColor;
                }

            }

        }

        /// <summary>
        /// Maps the tomb's trophy GUIDs to database entries, dropping GUIDs with no match, orders
        /// them with Trophy's own ordering and keeps at most the first five, e.g. eight matches
        /// return the five that sort first.
        /// </summary>
        private List<Trophy> ConverHoldTrophies()
        {
            TrophyDatabase trophyDatabase = DatabaseSet.GetDatabase<TrophyDatabase>();

            // While CustomHelper.DebugClose is false the database's test list is returned as is,
            // without GUID matching or the five-item cap.
            if (CustomHelper.DebugClose == false)
            {
                return trophyDatabase.GetTestData();
            }


            List<Trophy> result = new List<Trophy>();
            Trophy targetTrophy;
            foreach (string trophy in curTombInfo.TrophyGuids)
            {
                targetTrophy = trophyDatabase.Trophies.Find((o) => o.GUID == trophy);
                if (targetTrophy != null)
                {
                    result.Add(targetTrophy);
                }
            }

            result.Sort();

            if (result.Count > 5)
            {
                List<Trophy> realResult = new List<Trophy>();
                for (int i = 0; i < 5; i++)
                {
                    realResult.Add(result[i]);
                }

                return realResult;

            }
            else
            {
                return result;
            }

        }

        /// <summary>
        /// Clones the hidden template under temp/InfoItem into the info root and fills its Tag and
        /// Label children; the template needs children with exactly those names.
        /// </summary>
        private void GenerateInfoItem(string tag, string label)
        {
            var newInfoItemRectTransform = GameObject.Instantiate(m_InfoItemRectTransform, m_ItemRootRectTransform);
            newInfoItemRectTransform.Find("Tag").GetComponent<TextMeshProUGUI>().text = tag;
            newInfoItemRectTransform.Find("Label").GetComponent<TextMeshProUGUI>().text = label;

        }

        // 人生记录按钮 2025.3.21
        private void OnLifeExperienceButton()
        {
            // Showing the record sheet activates the sheet and both backgrounds before animating,
            // so the slide to anchored Y 1452 is visible.
            CustomHelper.AddListenerWithAudio(m_LifeExperienceButtonButton, () =>
            {
                m_LifeRecordBgDownRectTransform.gameObject.SetActive(true);
                m_LifeRecordRectTransform.gameObject.SetActive(true);
                m_LifeRecordBgTopRectTransform.gameObject.SetActive(true);
                m_LifeRecordRectTransform.DOAnchorPosY(1452, 0.5f).SetEase(Ease.InOutCubic).ToUniTask().Forget();
            },false);

            // 返回
            CustomHelper.AddListenerWithAudio(m_ReturnButton, async () =>
            {
                await m_LifeRecordRectTransform.DOAnchorPosY(461, 0.5f).SetEase(Ease.InOutCubic);
                m_LifeRecordBgDownRectTransform.gameObject.SetActive(false);
                m_LifeRecordRectTransform.gameObject.SetActive(false);
                m_LifeRecordBgTopRectTransform.gameObject.SetActive(false);
            },false);



        }

        // 生成所有记录
        private void GenerateAllRecords(int age = -1)
        {
            m_HistoryRecordLoopVerticalScrollRect.totalCount = LifeTombInfo.StaticHistoryRecord.Count;
            if (LifeTombInfo.StaticHistoryRecord.Count > 0)
            {
                // Cells are refilled only when there is at least one record; with zero records the
                // count is set to 0 and no refill runs.
                m_HistoryRecordLoopVerticalScrollRect.RefillCells();
            }
            // EndDrag is assigned rather than added to, so repeated opens keep a single handler.
            m_HistoryRecordLoopVerticalScrollRect.EndDrag = HistoryScrollValueChanged;


        }

        // 每次滑动后播放动效
        private void HistoryScrollValueChanged()
        {
            // Every content child must carry LoopScrollTombstoneHistoryIndex, since GetComponent
            // is used without a null check.
            foreach (Transform item in m_HistoryRecordLoopVerticalScrollRect.content.GetChildren())
            {
                item.GetComponent<LoopScrollTombstoneHistoryIndex>().ShakeSticker();
            }
        }

        /// <summary>
        /// With a name already saved it uploads at once. Otherwise it shows a name dialog whose OK
        /// validates the input and either saves and uploads or reopens this same dialog, repeating
        /// until a valid name is given.
        /// </summary>
        private void ShowInputSaveName(string tombKey)
        {
            string name = PlayerPrefs.GetString("PlaySaveName", "12345678");
            if (name != "12345678")
            {
                UploadSelfData(curTombInfo, tombKey);
                return;
            }


            string resultName = string.Empty;
            DialogFactory
                  .Dialog(default(SecondLife.API.EnumDialogType))
                  .SetTitle("排行榜记录")
                  .AddText("您的排行榜记录名称为:")
                  .AddInputField(string.Empty, out var inputField, null, (str) =>
                  {
                      resultName = str;
                  })
                  .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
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
                  .Show(EnumDialogPriorityType.UI);

            // The input is prefilled with the player's full name after the dialog is built, using
            // the field handed out by AddInputField.
            inputField.text = LifePlayer.SelfPlayer.FullName;

        }


        /// <summary>
        /// Checks run in this order and stop at the first failure, each showing its own dialog:
        /// empty, illegal characters, a sensitive word (detected by the filter output containing
        /// '*'), then length over seven, e.g. an eight-character name passes the first three and
        /// fails the last.
        /// </summary>
        private bool CheckInput(string name)
        {
            string tipStr = "排行榜记录";

            if (string.IsNullOrEmpty(name))
            {

                DialogFactory
                 .Dialog().SetTitle(tipStr)
                 .AddText(Loc.GS("[Pet.ChangeNameTip]")) // 请输入名字
                 .Show(EnumDialogPriorityType.UI);
                return false;

            }

            // 输入名字不合法
            if (!CustomHelper.NoIllegalCharacterCheck(name))
            {
                DialogFactory
                 .Dialog().SetTitle(tipStr)
                 .AddText(Loc.GS("[Pet.ChangeNameInvild]"))
                 .Show(EnumDialogPriorityType.UI);
                return false;
            }

            // 包含敏感字符
            string temp = SensitiveWordFilterHelper.Filter(name);
            if (temp.Contains("*"))
            {
                DialogFactory
                 .Dialog().SetTitle(tipStr)
                 .AddText(Loc.GS("[Pet.ChangeNameInvild]"))
                 .Show(EnumDialogPriorityType.UI);
                return false;
            }

            if (name.Length > 7)
            {
                DialogFactory
                 .Dialog().SetTitle(tipStr)
                 .AddText("最多7个字符!")
                 .Show(EnumDialogPriorityType.UI);
                return false;
            }

            return true;
        }


        #region 分享
        /// <summary>
        /// The share button is looked up by path under Root, so renaming or moving Root/Share
        /// breaks both this listener and the activation in OnOpen.
        /// </summary>
        private void OnShare()
        {
            CustomHelper.AddListenerWithAudio(Transform.Find("Root/Share").GetComponent<Button>(), () =>
            {
                ShareHelper.ShareScreenCapture(ShareHelper.ShareDefaultString, "", "分享当代人生", ShareEnd);
            }, false);
        }

        /// <summary>
        /// Grants 5 diamonds at most once per day: the stored value is the day-of-year of the last
        /// rewarded share. E.g. stored "80" and today 81 rewards and stores "81", stored "81" gives
        /// nothing, and a missing or unparsable value rewards as a first share.
        /// </summary>
        private void ShareEnd()
        {
            string key = LifeWeekOrderHelper.GetValueInDB("LastShareDate");
            int today = DateTime.Now.DayOfYear;
            if (long.TryParse(key, out long num))//已经分享过
            {
                if (num != today)
                {
                    App.Make<AchivementTaskCenter>().ChangeDiamondNum(5, true);
                    LifeWeekOrderHelper.UpdateValueInDB("LastShareDate", today.ToString());
                }
            }
            else
            {
                App.Make<AchivementTaskCenter>().ChangeDiamondNum(5, true);
                LifeWeekOrderHelper.UpdateValueInDB("LastShareDate", today.ToString());
            }

        }
        #endregion

        /// <summary>
        /// Binds each serialized field by a fixed hierarchy path; renaming or moving any of these
        /// nodes in the prefab makes Find return null and the GetComponent call throw.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PhotoRawImage = Transform.Find("Root/Photo").GetComponent<RawImage>();
            m_NameLabelTextMeshProUGUI = Transform.Find("Root/Photo/NameBg/NameLabel").GetComponent<TextMeshProUGUI>();
            m_ItemRootRectTransform = Transform.Find("Root/Scroll/Viewport/Content/Info/ItemRoot").GetComponent<RectTransform>();
            m_MoodFillImage = Transform.Find("Root/Scroll/Viewport/Content/Info/Mood/Bottom/MoodFill").GetComponent<Image>();
            m_VirtueFillImage = Transform.Find("Root/Scroll/Viewport/Content/Info/Virtue/Bottom/VirtueFill").GetComponent<Image>();
            m_DescTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/Info/Desc").GetComponent<TextMeshProUGUI>();
            m_TrophysScrollRect = Transform.Find("Root/Scroll/Viewport/Content/Trophys").GetComponent<ScrollRect>();
            m_GetTalentButton = Transform.Find("Root/GetTalent").GetComponent<Button>();
            m_DeathReviewButton = Transform.Find("Root/DeathReview").GetComponent<Button>();
            m_CloseButton = Transform.Find("Root/Close").GetComponent<Button>();
            m_LifeExperienceButtonButton = Transform.Find("Root/LifeExperienceButton").GetComponent<Button>();
            // The temp/ nodes are templates that GenerateInfoItem and RefreshUI clone for info
            // rows and trophy items.
            m_InfoItemRectTransform = Transform.Find("temp/InfoItem").GetComponent<RectTransform>();
            m_LabelTextMeshProUGUI = Transform.Find("temp/InfoItem/Label").GetComponent<TextMeshProUGUI>();
            m_TrophyItemRectTransform = Transform.Find("temp/TrophyItem").GetComponent<RectTransform>();
            m_LifeRecordBgTopRectTransform = Transform.Find("LifeRecordBgTop").GetComponent<RectTransform>();
            m_LifeRecordRectTransform = Transform.Find("LifeRecord").GetComponent<RectTransform>();
            m_Bg1Button = Transform.Find("LifeRecord/Bg1").GetComponent<Button>();
            m_HistoryRecordLoopVerticalScrollRect = Transform.Find("LifeRecord/HistoryRecord").GetComponent<LoopVerticalScrollRect>();
            m_LifeRecordBgDownRectTransform = Transform.Find("LifeRecordBgDown").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("LifeRecordBgDown/Return").GetComponent<Button>();
        }

        /// <summary>
        /// The sub-UI-group overrides only forward to the base implementation.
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


    }
}
