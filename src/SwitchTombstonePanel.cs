/*
 * Shows one tombstone type at a time from the tombstone database and lets the player page through
 * them with left and right arrows. A single lock button then either marks the shown tombstone as
 * in use, switches to it, or unlocks it with diamonds or rewarded ads. RefreshPanel is the hub:
 * opening, paging, unlocking, switching and each ad reward re-run it for the current idx. It reads
 * Life.CurrentLife.TombstonePanelIdx and UnlockTombstonePanelIdx to pick the button state. Unlocks
 * and switches are reported through LifeEventHelper.CommonwealValueModifyEvent, and ad view counts
 * are kept per tombstone name in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.UI;
using SecondLife.Data;
using SecondLife.API;
using SecondLife.Game;
using SecondLife.Game.LifeTombstone;
using TMPro;
using HotFixUIForm;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Object = System.Object;
using SecondLife.Game.LifeDatabase;
using UnityEngine.Rendering;
using UnityEngine.AddressableAssets;
using System.Linq;
using SecondLife.Game.LifeDialog;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data.AchievementTask;
using CatLib;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeAudio;
using SecondLife.Helper;
namespace HotFixUIForm
{
    [UIPrefabName(Name = "SwitchTombstonePanel")]
    public class SwitchTombstonePanel : UIFormBase
    {
        private TombstoneTypeDataBase tombstoneTypeDataBase;
        /// <summary>
        /// Index into TombstoneTypeItems of the tombstone on screen; the arrows only move it one
        /// step, and ResetRLBtn disables them at either end.
        /// </summary>
        private int idx;

        //部件
        [SerializeField]
        private Image m_IconImage;
        [SerializeField]
        private Button m_LeftBtnButton;
        [SerializeField]
        private Button m_RightBtnButton;
        [SerializeField]
        private TextMeshProUGUI m_NameLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_DesLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_LockBtnButton;
        [SerializeField]
        private TextMeshProUGUI m_LockLabelTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_AdIconRootRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_AdLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_ReturnButton;
        //UI初始化
        public override void OnInit(Object userData)
        {
            base.OnInit(userData);

            // Fetched once here; RefreshPanel, ResetRLBtn and UnLockTombstoneIdx all read this
            // cached reference.
            tombstoneTypeDataBase = DatabaseSet.GetDatabase<TombstoneTypeDataBase>();
            m_LeftBtnButton.AddListenerWithAudio(() =>
            {
                // No bounds check here; paging stays in range only because ResetRLBtn disables the
                // left arrow at index 0.
                idx--;

                RefreshPanel();
            },false);
            m_RightBtnButton.AddListenerWithAudio(() =>
            {
                idx++;

                RefreshPanel();
            }, false);
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this, null, null, false, false);
            }, this.GameObject);
        }
        //打开界面
        public override async void OnOpen(Object userData)
        {
            base.OnOpen(userData);
            //总是显示展示的墓碑
            idx = Life.CurrentLife.TombstonePanelIdx;
            // The panel is filled before the fade starts, so it never fades in empty.
            RefreshPanel();
            await UIAnim.ShowFade(GameObject);
        }
        public override void OnClose(Object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            // CustomHelper is also handed this panel as the last argument when icons are loaded in
            // RefreshPanel.
            CustomHelper.ClearAssetsInPlace(this);
        }
        /// <summary>
        /// The button state comes from an ordered chain: in use, then already unlocked or sign-in
        /// type, then a sign-in reward, then purchasable. Checking in use first means the current
        /// tombstone is never offered as a switch.
        /// </summary>
        public void RefreshPanel()
        {
            var unLockidx = UnLockTombstoneIdx();
            // Each refresh adds a fresh click handler; without clearing, one click would also run
            // the handlers from earlier tombstones.
            m_LockBtnButton.onClick.RemoveAllListeners();
            // Default visibility: the text label is shown and the ad counter hidden; only the
            // NoWarAd branch below flips them.
            m_LockLabelTextMeshProUGUI.gameObject.SetActive(true);
            m_AdIconRootRectTransform.gameObject.SetActive(false);
            var data = tombstoneTypeDataBase.TombstoneTypeItems[idx];
            m_NameLabelTextMeshProUGUI.text = data.Name;
            m_DesLabelTextMeshProUGUI.text = data.Desc;
            // The icon loads asynchronously at 820x820 and the task is dropped with Forget, so the
            // text can update before the image does.
            CustomHelper.LoadSprite(data.Icon, m_IconImage, new Vector2(820, 820),null, default,this).Forget();
            if (Life.CurrentLife.TombstonePanelIdx==idx)
            {
                m_LockLabelTextMeshProUGUI.text = "使用中";
                m_LockBtnButton.interactable = false;
            }
            else if (Life.CurrentLife.UnlockTombstonePanelIdx.Contains(idx) || data.TombstoneTypeUnlock == EnumTombstoneTypeUnlock.SignIn)
            {
                ChangeTombstone();
            }
            else if (unLockidx.Contains(idx))
            {
                if (!Life.CurrentLife.UnlockTombstonePanelIdx.Contains(idx))
                {
                    m_LockLabelTextMeshProUGUI.text = "签到解锁";
                    m_LockBtnButton.interactable = false;
                }
                else
                {
                    ChangeTombstone();
                }
            }
            else if (!Life.CurrentLife.UnlockTombstonePanelIdx.Contains(idx))
            {

                m_LockLabelTextMeshProUGUI.text = "解锁";
                m_LockBtnButton.interactable = true;
                // This count is captured by the click handler below; it is read from PlayerPrefs
                // only for NoWarAd and stays 0 for other unlock types.
                int lookAdCount = 0;

                if (data.TombstoneTypeUnlock == EnumTombstoneTypeUnlock.NoWarAd)
                {
                    m_LockLabelTextMeshProUGUI.gameObject.SetActive(false);
                    m_AdIconRootRectTransform.gameObject.SetActive(true);
                    // The count is keyed by tombstone name. With 1 ad watched and data.Count of 3,
                    // the label reads 解锁 1/3.
                    lookAdCount = PlayerPrefs.GetInt("LookAdCount" + data.Name, 0);
                    m_AdLabelTextMeshProUGUI.text = $"解锁 {lookAdCount}/{data.Count}";
                }
                m_LockBtnButton.AddListenerWithAudio(() =>
                {
                    // The switch handles only Code and NoWarAd; for any other unlock type the
                    // click does nothing.
                    switch (data.TombstoneTypeUnlock)
                    {
                        case EnumTombstoneTypeUnlock.Code:
                            DialogFactory.Dialog()
                                .SetTitle("解锁墓碑")
                                .AddText($"解锁此墓碑需要消耗{data.Count}钻石，是否继续？")
                                .AddOption(Constant.LocStr.OK, () =>
                                {
                                    // For example, with 50 diamonds and data.Count of 30, the
                                    // balance drops to 20, the unlock event fires and the panel is
                                    // redrawn. With 20 diamonds only the shortage dialog appears.
                                    if(App.Make<AchivementTaskCenter>().DiamondNum >= data.Count)
                                    {
                                        App.Make<AchivementTaskCenter>().ChangeDiamondNum(-data.Count);
                                        LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, idx, EnumTombstoneEvent.UnlockTombStone);
                                        // The panel is redrawn after the unlock event so the
                                        // button reflects the state that follows it.
                                        RefreshPanel();
                                        DialogFactory.Dialog()
                                        .SetTitle("解锁墓碑")
                                        .AddText($"解锁墓碑成功")
                                        .Show(EnumDialogPriorityType.Level1, null,EnumSfxAudio.SFX_T_MORE_NUM_02);
                                    }
                                    else
                                    {
                                        DialogFactory.Dialog()
                                        .SetTitle("解锁墓碑")
                                        .AddText($"所需钻石不足")
                                        .Show(EnumDialogPriorityType.Level1, null, EnumSfxAudio.SFX_T_MORE_NUM_02);
                                    }
                                })
                                .AddOption(Constant.LocStr.Cancel)
                                .Show(EnumDialogPriorityType.Level1, null, EnumSfxAudio.SFX_T_MORE_NUM_02);
                            break;
                        case EnumTombstoneTypeUnlock.NoWarAd:
                            // Once enough ads are counted, the next click unlocks the tombstone
                            // directly without showing another ad.
                            if (lookAdCount >= data.Count)
                            {
                                LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, idx, EnumTombstoneEvent.UnlockTombStone);
                                RefreshPanel();
                                DialogFactory.Dialog()
                                .SetTitle("解锁墓碑")
                                .AddText($"解锁墓碑成功")
                                .Show(EnumDialogPriorityType.Level1, null, EnumSfxAudio.SFX_T_MORE_NUM_02);
                                break;
                            }
                            // The count rises only in the reward callback. Going from 2/3 to 3/3
                            // redraws the label, and the following click takes the unlock branch
                            // above.
                            CustomHelper.ShowReward("墓碑解锁", () =>
                            {
                                lookAdCount++;
                                PlayerPrefs.SetInt("LookAdCount" + data.Name, lookAdCount);
                                RefreshPanel();
                            },null);
                            break;

                    }
                }, false);
            }
            //init
            ResetRLBtn(idx);
        }

        /// <summary>
        /// Sets the switch state and adds a click handler. It relies on RefreshPanel having cleared
        /// the button's listeners first.
        /// </summary>
        private void ChangeTombstone()
        {
            m_LockLabelTextMeshProUGUI.text = "更换";
            m_LockBtnButton.interactable = true;
            m_LockBtnButton.AddListenerWithAudio(() =>
            {
                // Reads the idx field when clicked, which is the tombstone on screen, since any
                // paging rebuilds this handler.
                LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, idx, EnumTombstoneEvent.ChangeTombStone);
                DialogFactory.Dialog()
                .SetTitle("更换墓碑")
                .AddText($"更换墓碑成功")
                .Show(EnumDialogPriorityType.Level1, null, EnumSfxAudio.SFX_T_MORE_NUM_02);
                RefreshPanel();
            },false);
        }

        /// <summary>
        /// The parameter shadows the field. With 5 items, idx 4 disables the right arrow and idx 0
        /// the left; with a single item both are disabled.
        /// </summary>
        public void ResetRLBtn(int idx)
        {
            m_RightBtnButton.interactable = !(idx >= tombstoneTypeDataBase.TombstoneTypeItems.Count - 1);
            m_LeftBtnButton.interactable = !(idx <= 0);
        }
        /// <summary>
        /// Gathers the distinct tombstone GUIDs granted by any sign-in day effect and turns them
        /// into database indices. The result follows database order, not sign-in order, is empty if
        /// no sign-in effect grants a tombstone, and is rebuilt on every refresh.
        /// </summary>
        public List<int> UnLockTombstoneIdx()
        {
            List<int> unlockTombstone = new List<int>();
            List<string> alltaletnGuids = new List<string>();
            foreach(var item in DatabaseSet.GetDatabase<SignDatabase>().SignDayUnions.SelectMany(signDayUnion=>signDayUnion.SignEffectValues))
            {
                if (item.Para is CustomSignEffTombstone t)
                {
                    if (!alltaletnGuids.Contains(t.TombstoneGuid))
                        alltaletnGuids.Add(t.TombstoneGuid);
                }
            }
            List<TombstoneTypeItems> items = tombstoneTypeDataBase.TombstoneTypeItems.FindAll(o=>alltaletnGuids.Contains (o.GUID));
            
            for(int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // FindIndex returns the first match, so a GUID listed twice in the database would
                // give the same index twice.
                unlockTombstone.Add(tombstoneTypeDataBase.TombstoneTypeItems.FindIndex(o=>o.GUID == item.GUID));
            }
            return unlockTombstone;
        }

        #region 模板方法
        /// <summary>
        /// Binds each field by its child path under this form; if a child is renamed or moved, Find
        /// returns null and the GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_IconImage = Transform.Find("MainBg/Icon").GetComponent<Image>();
            m_LeftBtnButton = Transform.Find("MainBg/LeftBtn").GetComponent<Button>();
            m_RightBtnButton = Transform.Find("MainBg/RightBtn").GetComponent<Button>();
            m_NameLabelTextMeshProUGUI = Transform.Find("MainBg/NameBg/NameLabel").GetComponent<TextMeshProUGUI>();
            m_DesLabelTextMeshProUGUI = Transform.Find("MainBg/DownBg/DesBg/DesLabel").GetComponent<TextMeshProUGUI>();
            m_LockBtnButton = Transform.Find("MainBg/DownBg/LockBtn").GetComponent<Button>();
            m_LockLabelTextMeshProUGUI = Transform.Find("MainBg/DownBg/LockBtn/LockLabel").GetComponent<TextMeshProUGUI>();
            m_AdIconRootRectTransform = Transform.Find("MainBg/DownBg/LockBtn/AdIconRoot").GetComponent<RectTransform>();
            m_AdLabelTextMeshProUGUI = Transform.Find("MainBg/DownBg/LockBtn/AdIconRoot/AdLabel").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// These sub-UI group hooks only pass through to the base class.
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
        #endregion
    }
}
