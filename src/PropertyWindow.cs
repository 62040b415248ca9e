/*
 * Shows a profile panel for one LifePlayer: a 3D model or death image, name, gender, job, age,
 * birthplace, location, emotional state and six stat bars, plus preference tags and requested gift
 * items for players other than the viewer. OnOpen unpacks the player and a Button from userData,
 * then fills the labels, hides fields by favorability, unlocks preference tags, picks an age-stage
 * hobby key, loads the demand list, builds the tag list, shows the demand strip and fades in.
 * Demand lists are stored per player FullName through Life.CurrentLife behavior triggers, so later
 * openings reuse the stored list instead of making a new one. OnClose returns the model camera
 * through a stored callback and sets enabled back to true on the Button passed in.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Utils = SecondLife.Helper.CustomHelper;
using TMPro;
using SecondLife.Data;
using Wingjoy.Framework.Runtime.HotFix;
using SecondLife.Game.LifeDatabase;
using SecondLife.API;
using SecondLife.Game.LifeEvent;
using Random = System.Random;
using SecondLife.Model3D;
using SecondLife.Helper;
using SecondLife.Game.LifeModel;
using UnityEngine.U2D;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeHobbyKey;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "PropertyWindow")]
    public class PropertyWindow : UIFormBase
    {
        /// <summary>
        /// Set from the pair key on each OnOpen; every refresh step reads it.
        /// </summary>
        private LifePlayer player;
        /// <summary>
        /// Refresh adds a camera-recycle action for living players; OnClose invokes it and clears
        /// it, so each camera taken in one opening is handed back once.
        /// </summary>
        private Action recycleCamCallback;
        private Button closebtn;
        /// <summary>
        /// The Button passed as the pair value; OnClose sets its enabled flag to true.
        /// </summary>
        private Button jobBtn;
        /// <summary>
        /// Tag objects built by LoadPreferences; they are destroyed at the start of each call so a
        /// reopened panel does not stack old tags.
        /// </summary>
        List<GameObject> tagItems = new List<GameObject>();
        /// <summary>
        /// Flat list of every preference string in the order Preferences iterates, rebuilt by
        /// FavorUnLockTag; entry i is paired with PreferencesIsUnlock[i].
        /// </summary>
        List<string> preferenceTags = new List<string>();

        GameObject favorTagItem;
        Sprite displaySp;
        Sprite unDisplaySp;
        /// <summary>
        /// Prefab cloned once per demand item in ShowDemand; it must have children "Image",
        /// "ItemTextp/itemName" and "itemCount".
        /// </summary>
        GameObject giftItem;
        HobbyKeyDataBase hobbyKeyDataBase;
        /// <summary>
        /// OnOpen replaces this with an empty list before the age gate, so a player who fails the
        /// gate shows no demand strip.
        /// </summary>
        List<HobbyKeyItem> demandItems = new List<HobbyKeyItem>();

        /// <summary>
        /// The serialized references below are also assigned by hierarchy path in InstallField.
        /// </summary>
        [SerializeField]
        private RectTransform m_DownBgRectTransform;
        [SerializeField]
        private RectTransform m_ContentRectTransform;
        [SerializeField]
        private Image m_PropertyRootImage;
        [SerializeField]
        private TextMeshProUGUI m_NamePropertyTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_GenderDescTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProffessionDescTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_AgeDescTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_BornPlaceDescTextMeshProUGUI;
        [SerializeField]
        private Image m_MoodValueImage;
        [SerializeField]
        private TextMeshProUGUI m_MoodPercentTextTextMeshProUGUI;
        [SerializeField]
        private Image m_HealthValueImage;
        [SerializeField]
        private TextMeshProUGUI m_HealthPercentTextTextMeshProUGUI;
        [SerializeField]
        private Image m_IQValueImage;
        [SerializeField]
        private TextMeshProUGUI m_IQPercentTextTextMeshProUGUI;
        [SerializeField]
        private Image m_EQValueImage;
        [SerializeField]
        private TextMeshProUGUI m_EQPercentTextTextMeshProUGUI;
        [SerializeField]
        private Image m_LooksValueImage;
        [SerializeField]
        private TextMeshProUGUI m_LooksPercentTextTextMeshProUGUI;
        [SerializeField]
        private Image m_VirtueValueImage;
        [SerializeField]
        private TextMeshProUGUI m_VirtuePercentTextTextMeshProUGUI;
        [SerializeField]
        private RawImage m_modelRawRawImage;
        [SerializeField]
        private TextMeshProUGUI m_LocationLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_StateIconImage;
        [SerializeField]
        private TextMeshProUGUI m_EmotionStateDescTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_favorTagBgRectTransform;

        public override void OnInit(object userData)
        {
            // Assets below are looked up by name, so renaming them in the asset set breaks these
            // lookups.
            base.OnInit(userData);
            //获取按钮
            closebtn = Transform.GetComponent<Button>();

            favorTagItem = DatabaseSet.GetAsset<GameObject>("FavorTagItem");
            SpriteAtlas icons = DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");
            // Sprites are read by name from the shared GeneralAtlas.
            displaySp = icons.GetSprite("Img_Relationship_FavoriteTag2");
            unDisplaySp = icons.GetSprite("Img_Relationship_FavoriteTag1");
            giftItem = DatabaseSet.GetAsset<GameObject>("BagItemMini");
            hobbyKeyDataBase = DatabaseSet.GetDatabase<HobbyKeyDataBase>();
        }
        /// <summary>
        /// async void: callers cannot await it. The return listener is added only after the fade
        /// finishes.
        /// </summary>
        public override async void OnOpen(object userData = null)
        {
            base.OnOpen(userData);
            // Unboxing throws if userData is null or not a KeyValuePair<LifePlayer, Button>.
            var data = (KeyValuePair<LifePlayer, Button>)userData;
            player = data.Key;
            jobBtn = data.Value;

            Debug.Log($"我的{player.GetAppellationName()}有{player.Money.Value.MoneyFormat()}元");

            // Refresh is async and not awaited. Its text fields are filled only after the model or
            // death texture has loaded, so the steps below run before those labels get their
            // values. CheckFavorite only toggles visibility, so running earlier does not affect
            // it.
            Refresh();
            CheckFavorite();
            // Runs ahead of LoadPreferences, which reads the unlock flags afterwards. The panel
            // for the viewer's own player gets no unlocks.
            if (player.Appellation != EnumAppellation.Self) FavorUnLockTag();
            demandItems = new List<HobbyKeyItem>();
            //5岁以下儿童没有爱好
            if (player.Age.Value >= 5 && LifePlayer.SelfPlayer.Age.Value >= 6 && player.Appellation != EnumAppellation.Self)
            {
                // The hobby key is refreshed before LoadDemandItem asks the hobby database for
                // items for this player. Example: a target aged 4, or a viewer aged 5, skips both
                // calls and the demand strip stays hidden.
                RefreshPlayerHobbyKey();
                LoadDemandItem();
            }
            LoadPreferences();
            // If the age gate above is skipped, demandItems stays empty for this opening.
            ShowDemand();
            // The close listener below is attached only after this await.
            await UIAnim.ShowFade(GameObject);
            //监听返回按钮点击事件
            Utils.AddReturnListenerWithAudio(closebtn, () => CoreHotFix.UI.Close(this), GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // Removes every listener on the root Button, including the one added in OnOpen, so
            // reopening does not stack handlers.
            closebtn.onClick.RemoveAllListeners();

            // Hands each render camera taken in Refresh back to the model. Clearing the field
            // afterwards stops a later close from recycling it again.
            recycleCamCallback?.Invoke();
            recycleCamCallback = null;

            // Assumes OnOpen has run and set jobBtn; otherwise this line dereferences null.
            jobBtn.enabled = true;

            base.OnClose(userData, closeComplete);
            // Runs after the base close, so asset cleanup is the last step.
            Utils.ClearAssetsInPlace(this);
        }

        private async void Refresh()
        {
            // Living players get a rendered model through the RelationshipPanelCam camera. Dead
            // players get the static Death texture from AvatarDatabase instead.
            if (!player.IsDead)
            {
                ModelData modelData = await ModelFactory.GetUIModel(player);
                Utils.SetCameraRT(modelData, EnumPlayerModelCamera.RelationshipPanelCam, m_modelRawRawImage);

                // Uses += so that every Refresh in one opening adds its own recycle call; OnClose
                // invokes them all.
                recycleCamCallback += () => modelData.RecycleCamera(EnumPlayerModelCamera.RelationshipPanelCam);
            }
            else
            {
                // Resets uvRect to the full 0..1 range so the whole death texture is shown.
                m_modelRawRawImage.uvRect = new Rect(0, 0, 1, 1);
                m_modelRawRawImage.texture = await Utils.LoadTexture2D(DatabaseSet.GetDatabase<AvatarDatabase>().Death, this);
            }

            m_NamePropertyTextMeshProUGUI.text = player.FullName;//姓名

            m_GenderDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipPanel.Property.GenderFormat]"), Utils.GetGenderStr(player.Gender));

            // A player with no current job shows the localized no-job text inside the same
            // profession format.
            if (player.CareerPathData.CurrentJobData == null)
                m_ProffessionDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipPanel.Property.ProffessionFormat]"), CoreMain.Loc.GS("[MainButtonsUIGroupLogic.noJobDesc]"));
            else
                m_ProffessionDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipPanel.Property.ProffessionFormat]"), player.CareerPathData.CurrentJobData.Name);

            m_AgeDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipPanel.Property.AgeFormat]"), player.Age.Value);

            m_BornPlaceDescTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[RelationshipPanel.Property.BornPlaceFormat]"), player.BirthArea.CityName);

            m_LocationLabelTextMeshProUGUI.text = player.CurrentArea.FullAreaName;

            //心情状态
            m_EmotionStateDescTextMeshProUGUI.text = player.EmotionalState.GetEmotionStateStr();

            // Only IQ and EQ of other players under 18 go through GetShowValueBefore18; every
            // other case, including the viewer's own player, shows the raw values.
            if (!player.IsPlayerSelf && player.Age.Value < 18)
            {
                int iq = AlgorithmHelper.GetShowValueBefore18(player.Age.Value, player.IQ.Value);
                int eq = AlgorithmHelper.GetShowValueBefore18(player.Age.Value, player.EQ.Value);
                // Each bar is value / 100 as a float, e.g. 73 gives 0.73; Unity clamps fillAmount
                // to 0..1, while the text shows the number unclamped.
                m_EQValueImage.fillAmount = eq * 1.0f / 100f;
                m_EQPercentTextTextMeshProUGUI.text = eq.ToString();
                m_IQValueImage.fillAmount = iq * 1.0f / 100f;//智力
                m_IQPercentTextTextMeshProUGUI.text = iq.ToString();
            }
            else
            {
                m_EQValueImage.fillAmount = player.EQ.Value * 1.0f / 100f;
                m_EQPercentTextTextMeshProUGUI.text = player.EQ.Value.ToString();
                m_IQValueImage.fillAmount = player.IQ.Value * 1.0f / 100f;//智力
                m_IQPercentTextTextMeshProUGUI.text = player.IQ.Value.ToString();
            }

            // Looks, Health, Virtue and Mood always use raw values, at any age.
            m_LooksValueImage.fillAmount = player.Looks.Value * 1.0f / 100f;//颜值
            m_LooksPercentTextTextMeshProUGUI.text = player.Looks.Value.ToString();

            m_HealthValueImage.fillAmount = player.Health.Value * 1.0f / 100f;//健康
            m_HealthPercentTextTextMeshProUGUI.text = player.Health.Value.ToString();

            m_VirtueValueImage.fillAmount = player.Virtue.Value * 1.0f / 100f;//品德
            m_VirtuePercentTextTextMeshProUGUI.text = player.Virtue.Value.ToString();

            m_MoodValueImage.fillAmount = player.Mood.Value * 1.0f / 100f;//心情
            m_MoodPercentTextTextMeshProUGUI.text = player.Mood.Value.ToString();
        }

        /// <summary>
        /// Shows or hides fields by favorability tier (26, 51, 76). The viewer's own panel shows
        /// everything. Looks, Health and Mood rows are never hidden here.
        /// </summary>
        private void CheckFavorite()
        {
            int favo = player.Favorability.Value;
            // Compares by reference with SelfPlayer, while other steps test Appellation == Self
            // instead.
            bool closeCondition = player == LifePlayer.SelfPlayer;//自己的面板
            // Example: favorability 40 for a Family member shows age, IQ, EQ and Virtue, but hides
            // profession, birthplace, the location box and the emotion state.
            bool c = favo >= 26 || closeCondition;//26
            m_AgeDescTextMeshProUGUI.gameObject.SetActive(c);
            c = favo >= 51 || closeCondition;//51
            m_ProffessionDescTextMeshProUGUI.gameObject.SetActive(c);
            m_BornPlaceDescTextMeshProUGUI.gameObject.SetActive(c);
            // Hides the location label's parent box. It stays visible at 51 or more, on the
            // viewer's own panel, or for any player whose Appellation is not Family.
            m_LocationLabelTextMeshProUGUI.transform.parent.gameObject.SetActive(c || closeCondition || player.Appellation != EnumAppellation.Family);

            // parent.parent is the whole stat row (e.g. "IQ" above "Progress"), so the row title
            // is hidden along with the bar.
            m_IQValueImage.transform.parent.parent.gameObject.SetActive(favo >= 26 || closeCondition);//26
            m_EQValueImage.transform.parent.parent.gameObject.SetActive(favo >= 26 || closeCondition);//26

            m_VirtueValueImage.transform.parent.parent.gameObject.SetActive(favo >= 26 || closeCondition);//26

            // Emotion text and icon show at 76 or more, or for any player whose Appellation is not
            // Family.
            c = favo >= 76 || closeCondition || player.Appellation != EnumAppellation.Family;//76
            m_EmotionStateDescTextMeshProUGUI.gameObject.SetActive(c);
            m_StateIconImage.gameObject.SetActive(c);
        }

        private void LoadPreferences()
        {
            // The panel root height is switched between 979 with tags and 800 without.
            RectTransform propertyRootRectTransform = m_PropertyRootImage.gameObject.GetComponent<RectTransform>();
            // Clears tags from an earlier opening before building new ones.
            for (int i = 0; i < tagItems.Count; i++)
            {
                UnityEngine.Object.Destroy(tagItems[i]);
            }
            tagItems.Clear();
            if (player != null && player.Appellation != EnumAppellation.Self)
            {
                m_favorTagBgRectTransform.gameObject.SetActive(true);
                // Makes room for the tag area shown for players other than the viewer.
                propertyRootRectTransform.sizeDelta = new Vector2(propertyRootRectTransform.sizeDelta.x, 979);
                List<string> showPerference = new List<string>();
                foreach (var item in player.Preferences)
                {
                    foreach (string s in item.Value)
                    {
                        showPerference.Add(s);
                    }
                }
                // index runs across all preference strings in Preferences order, so
                // PreferencesIsUnlock is read as one flat list. Example: {A:[x,y], B:[z]} gives
                // indexes 0, 1 and 2.
                int index = 0;
                foreach (var item in player.Preferences)
                {
                    EnumGoodsTag tag = item.Key;
                    for (int j = 0; j < item.Value.Count; j++)
                    {
                        if (player.PreferencesIsUnlock[index])
                        {
                            // The tag prefab is picked by the EnumGoodsTag name, "GiftTag" plus
                            // the tag, so each goods tag needs a matching asset.
                            GameObject tagItem = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>($"GiftTag{tag}"), m_favorTagBgRectTransform);
                            // Unlocked tags show their text; this first pass puts all unlocked
                            // tags ahead of the locked ones.
                            tagItem.transform.Find("tp").GetComponent<TextMeshProUGUI>().text = item.Value[j];
                            tagItems.Add(tagItem);
                        }
                        index++;
                    }
                }

                //再加未解锁的
                index = 0;
                foreach (var item in player.Preferences)
                {
                    EnumGoodsTag tag = item.Key;
                    for (int j = 0; j < item.Value.Count; j++)
                    {
                        if (!player.PreferencesIsUnlock[index])
                        {
                            GameObject tagItem = GameObject.Instantiate(DatabaseSet.GetAsset<GameObject>($"GiftTag{tag}"), m_favorTagBgRectTransform);
                            // Locked tags keep their category prefab but hide the word behind "?".
                            tagItem.transform.Find("tp").GetComponent<TextMeshProUGUI>().text = "?";
                            tagItems.Add(tagItem);
                        }
                        index++;
                    }
                }
            }
            else if (player.Appellation == EnumAppellation.Self)
            {
                m_favorTagBgRectTransform.gameObject.SetActive(false);
                propertyRootRectTransform.sizeDelta = new Vector2(propertyRootRectTransform.sizeDelta.x, 800);
            }
            else
            {
                m_favorTagBgRectTransform.gameObject.SetActive(false);
                propertyRootRectTransform.sizeDelta = new Vector2(propertyRootRectTransform.sizeDelta.x, 800);
            }
        }

        //解锁好感度偏好词语
        private void FavorUnLockTag()
        {
            // Only the first unlock in one call is sent with broadcast on; every later unlock
            // passes false.
            bool isBroadcast = true;
            preferenceTags.Clear();
            // count starts as the number of tags already unlocked, so the tier caps below apply to
            // the total, not to new unlocks only.
            int count = 0;
            for (int i = 0; i < player.PreferencesIsUnlock.Count; i++)
            {
                if (player.PreferencesIsUnlock[i])
                {
                    count++;
                }
            }
            // preferenceTags[i] follows the same flat order that LoadPreferences uses, so it lines
            // up with PreferencesIsUnlock[i].
            foreach (var item in player.Preferences)
            {
                foreach (string value in item.Value)
                {
                    preferenceTags.Add(value);
                }
            }
            // Tiers allow up to 1 unlocked tag at 25–49, 2 at 50–74, 3 at 75–99 and 5 at 100 or
            // more; below 25 nothing unlocks. Example: favorability 60 with one tag already
            // unlocked unlocks the first locked tag in order, then returns when count reaches 2.
            if (player.Favorability.Value >= 25 && player.Favorability.Value < 50 && count < 1)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (count >= 1)
                    {
                        return;
                    }
                    if (!player.PreferencesIsUnlock[i])
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], isBroadcast);
                        isBroadcast = false;
                        // count is raised locally, so the cap holds inside this call however the
                        // event records the unlock.
                        count++;
                    }
                }
            }
            else if (player.Favorability.Value >= 50 && player.Favorability.Value < 75 && count < 2)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (count >= 2)
                    {
                        return;
                    }
                    if (!player.PreferencesIsUnlock[i])
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], isBroadcast);
                        isBroadcast = false;
                        count++;
                    }
                }
            }
            else if (player.Favorability.Value >= 75 && player.Favorability.Value < 100 && count < 3)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (count >= 3)
                    {
                        return;
                    }
                    if (!player.PreferencesIsUnlock[i])
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], isBroadcast);
                        isBroadcast = false;
                        count++;
                    }
                }
            }
            else if (player.Favorability.Value >= 100 && count < 5)
            {
                for (int i = 0; i < preferenceTags.Count; i++)
                {
                    if (count >= 5)
                    {
                        return;
                    }
                    if (!player.PreferencesIsUnlock[i])
                    {
                        LifeEventHelper.PreferenceUnlockModifyEvent(player, preferenceTags[i], isBroadcast);
                        isBroadcast = false;
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// 生成爱好物品
        /// </summary>
        private void LoadDemandItem()
        {
            // The key is "GiftDemand" plus FullName. The first opening for a name builds and
            // stores the list, and every later opening reads it back unchanged.
            if (!Life.CurrentLife.IsBehaviorTriggered("GiftDemand" + player.FullName))
            {
                demandItems = hobbyKeyDataBase.GetHobbyKeyItems(player);
                Life.CurrentLife.TriggerBehavior("GiftDemand" + player.FullName, demandItems);
                // Sums regional price × count.y, cast to int for each item. Example: prices 100
                // and 40 with count.y 2 and 3 give 320. Items not found in ItemDatabase add
                // nothing.
                int itemValue = 0;
                foreach (var item in demandItems)
                {
                    Item itemData = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndName(item.SelectItemDatabase, item.item);
                    if (itemData != null)
                    {
                        itemValue += (int)(itemData.Price.GetRegionPrice() * item.count.y);
                    }
                }
                // The total is stored as a string under a second key, "GiftDemandOriginal" plus
                // FullName.
                Life.CurrentLife.TriggerBehavior("GiftDemandOriginal" + player.FullName, itemValue.ToString());
            }
            else
            {
                // Casts the stored user data back to the list saved by TriggerBehavior above.
                demandItems = (List<HobbyKeyItem>)Life.CurrentLife.GetTriggerBehaviorUserData("GiftDemand" + player.FullName);
            }
        }

        /// <summary>
        /// 刷新玩家兴趣爱好
        /// </summary>
        private void RefreshPlayerHobbyKey()
        {
            // Keys have the form "stageName/hobbyName"; the part before '/' is the age stage and
            // the part after it is the hobby.
            HobbyKeyAgeStageData selecAgeStageData = null;
            string[] initAgestageHobbyKey;
            // With no key yet, the loop has no break, so the last stage whose inclusive ageRange
            // contains the age is used. Entry 0 of its hobby list, after RealRandomList is
            // applied, becomes the key.
            if (player.AgestageHobbyKey == null || player.AgestageHobbyKey == string.Empty)
            {
                //随机刷新玩家的爱好:从阶段属性里面选取一个爱好
                for (int i = 0; i < hobbyKeyDataBase.hobbyKeyAgeStageDatas.Count; i++)
                {
                    if (player.Age.Value >= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.x && player.Age.Value <= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.y)
                        selecAgeStageData = hobbyKeyDataBase.hobbyKeyAgeStageDatas[i];
                }
                if (selecAgeStageData != null)
                {
                    List<HobbyKeyData> hobbyKeyDatas = selecAgeStageData.hobbyKeyDatas;
                    Utils.RealRandomList(hobbyKeyDatas);
                    if (hobbyKeyDatas != null && hobbyKeyDatas.Count > 0)
                    {
                        LifeEventHelper.AgestageHobbyKeyModifyEvent(player, selecAgeStageData.ageStageName + "/" + hobbyKeyDatas[0].hobbyKeyName);
                        Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + selecAgeStageData.ageStageName + "/" + hobbyKeyDatas[0].hobbyKeyName);
                        return;
                    }
                }
            }
            // Reached when a key already exists, or when the first-pick branch found no stage or
            // an empty hobby list.
            initAgestageHobbyKey = player.AgestageHobbyKey.Split('/');

            for (int i = 0; i < hobbyKeyDataBase.hobbyKeyAgeStageDatas.Count; i++)
            {
                if (player.Age.Value >= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.x && player.Age.Value <= hobbyKeyDataBase.hobbyKeyAgeStageDatas[i].ageRange.y)
                {
                    selecAgeStageData = hobbyKeyDataBase.hobbyKeyAgeStageDatas[i];
                    // Nothing changes while the player stays in the stage named in the key; only a
                    // stage change can pick a new hobby.
                    if (selecAgeStageData.ageStageName != initAgestageHobbyKey[0])
                    {
                        // On a stage change, SatisfyProbility(50, false) decides whether to try
                        // keeping the old hobby. If it passes and the new stage lists the same
                        // hobby name, the old key is kept unchanged.
                        if (Utils.SatisfyProbility(50, false))
                        {
                            for (int j = 0; j < selecAgeStageData.hobbyKeyDatas.Count; j++)
                            {
                                if (initAgestageHobbyKey[1] == selecAgeStageData.hobbyKeyDatas[j].hobbyKeyName)
                                {
                                    return;
                                }
                            }
                        }
                        if (selecAgeStageData != null)
                        {
                            // Otherwise entry 0 of the new stage's list, after RealRandomList, is
                            // stored together with the new stage name.
                            List<HobbyKeyData> hobbyKeyDatas = selecAgeStageData.hobbyKeyDatas;
                            Utils.RealRandomList(hobbyKeyDatas);
                            if (hobbyKeyDatas != null && hobbyKeyDatas.Count > 0)
                            {
                                LifeEventHelper.AgestageHobbyKeyModifyEvent(player, selecAgeStageData.ageStageName + "/" + hobbyKeyDatas[0].hobbyKeyName);
                                Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + selecAgeStageData.ageStageName + "/" + hobbyKeyDatas[0].hobbyKeyName);
                                return;
                            }
                        }
                    }
                }
            }
            // Reached when the key is kept, so the log shows the current stored key.
            Debug.Log(player.FullName + CoreMain.Loc.GS("[GiveGiftPanel.TagKeyIs]") + player.AgestageHobbyKey);
        }

        /// <summary>
        /// 显示需求物品
        /// </summary>
        private void ShowDemand()
        {
            // The viewer's own panel and an empty or null demand list both hide the whole bottom
            // strip.
            if (player.Appellation == EnumAppellation.Self)
            {
                m_DownBgRectTransform.gameObject.SetActive(false);
                return;
            }
            if (demandItems == null || demandItems.Count == 0)
            {
                m_DownBgRectTransform.gameObject.SetActive(false);
                return;
            }
            // Clears children left from an earlier opening before adding the new entries.
            Utils.ClearChilds(this.m_ContentRectTransform, null);
            m_DownBgRectTransform.gameObject.SetActive(true);

            foreach (var item in demandItems)
            {
                // Demand entries with no matching ItemDatabase record are skipped and take no
                // slot.
                Item itemData = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndName(item.SelectItemDatabase, item.item);
                if (itemData != null)
                {
                    GameObject giftItemObj = GameObject.Instantiate(giftItem, m_ContentRectTransform);
                    Image itemImage = giftItemObj.transform.Find("Image").GetComponent<Image>();
                    // Started and not awaited, so icons appear once loaded while the name and
                    // count are set at once.
                    Utils.LoadSprite(itemData.Icon, itemImage, new Vector2(124.5f, 124.5f), null, default, this).Forget();
                    giftItemObj.transform.Find("ItemTextp/itemName").GetComponent<TextMeshProUGUI>().text = itemData.Name;
                    // Shows count.y, the same field used for the price total in LoadDemandItem.
                    giftItemObj.transform.Find("itemCount").GetComponent<TextMeshProUGUI>().text = item.count.y.ToString();
                }
            }
        }

        /// <summary>
        /// Binds every field by hierarchy path. Transform.Find returns null for a path that does
        /// not exist, and then GetComponent throws, so renaming a prefab node breaks this.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_DownBgRectTransform = Transform.Find("DownBg").GetComponent<RectTransform>();
            m_ContentRectTransform = Transform.Find("DownBg/ScrollView/Viewport/Content").GetComponent<RectTransform>();
            m_PropertyRootImage = Transform.Find("PropertyRoot").GetComponent<Image>();
            m_NamePropertyTextMeshProUGUI = Transform.Find("PropertyRoot/NameBg/NameProperty").GetComponent<TextMeshProUGUI>();
            m_GenderDescTextMeshProUGUI = Transform.Find("PropertyRoot/LabelArea/GenderDesc").GetComponent<TextMeshProUGUI>();
            m_ProffessionDescTextMeshProUGUI = Transform.Find("PropertyRoot/LabelArea/ProffessionDesc").GetComponent<TextMeshProUGUI>();
            m_AgeDescTextMeshProUGUI = Transform.Find("PropertyRoot/LabelArea/AgeDesc").GetComponent<TextMeshProUGUI>();
            m_BornPlaceDescTextMeshProUGUI = Transform.Find("PropertyRoot/LabelArea/BornPlaceDesc").GetComponent<TextMeshProUGUI>();
            m_MoodValueImage = Transform.Find("PropertyRoot/PropertyArea/Mood/Progress/MoodValue").GetComponent<Image>();
            m_MoodPercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/Mood/Progress/MoodPercentText").GetComponent<TextMeshProUGUI>();
            m_HealthValueImage = Transform.Find("PropertyRoot/PropertyArea/Health/Progress/HealthValue").GetComponent<Image>();
            m_HealthPercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/Health/Progress/HealthPercentText").GetComponent<TextMeshProUGUI>();
            m_IQValueImage = Transform.Find("PropertyRoot/PropertyArea/IQ/Progress/IQValue").GetComponent<Image>();
            m_IQPercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/IQ/Progress/IQPercentText").GetComponent<TextMeshProUGUI>();
            m_EQValueImage = Transform.Find("PropertyRoot/PropertyArea/EQ/Progress/EQValue").GetComponent<Image>();
            m_EQPercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/EQ/Progress/EQPercentText").GetComponent<TextMeshProUGUI>();
            m_LooksValueImage = Transform.Find("PropertyRoot/PropertyArea/Looks/Progress/LooksValue").GetComponent<Image>();
            m_LooksPercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/Looks/Progress/LooksPercentText").GetComponent<TextMeshProUGUI>();
            m_VirtueValueImage = Transform.Find("PropertyRoot/PropertyArea/Virtue/Progress/VirtueValue").GetComponent<Image>();
            m_VirtuePercentTextTextMeshProUGUI = Transform.Find("PropertyRoot/PropertyArea/Virtue/Progress/VirtuePercentText").GetComponent<TextMeshProUGUI>();
            m_modelRawRawImage = Transform.Find("PropertyRoot/ModelBg/modelRaw").GetComponent<RawImage>();
            m_LocationLabelTextMeshProUGUI = Transform.Find("PropertyRoot/ModelBg/LocationBg/LocationLabel").GetComponent<TextMeshProUGUI>();
            m_StateIconImage = Transform.Find("PropertyRoot/ModelBg/StateIcon").GetComponent<Image>();
            m_EmotionStateDescTextMeshProUGUI = Transform.Find("PropertyRoot/ModelBg/EmotionStateDesc").GetComponent<TextMeshProUGUI>();
            m_favorTagBgRectTransform = Transform.Find("PropertyRoot/favorTagBg").GetComponent<RectTransform>();
        }

        /// <summary>
        /// These four sub-group overrides only pass through to the base class.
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
