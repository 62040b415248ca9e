/*
 * Drives the card collection panel. A tab picks a card filter, and LoadCards fetches the
 * collection progress for that filter and rebuilds the scroll list, giving each card a callback
 * that opens the info window for it. OnInit wires the tabs and buttons and subscribes to the
 * held-cards-changed event, which OnDispose unsubscribes. OnOpen records whether userData was
 * supplied, which decides where the return button leads. Per-tab PreState flags make a reload
 * happen only when a tab turns on.
 */
namespace HotFixUIForm
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime.UI;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using UIGroup = HotFixUIForm.GameCardCollectPanelNS;
    using TMPro;
    using System.Collections.Generic;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Game.LifeItem;
    using SecondLife.Helper;
    using static SecondLife.Definition.ConstantVariable.Constant;

    [UIPrefabName(Name = "GameCardCollectPanel")]
    public partial class GameCardCollectPanel : UIFormBase
    {
        /// <summary>
        /// Maps each registered toggle to its filter. The boolean true marks the unfiltered All
        /// tab, and an EnumCardType marks a typed tab. OnHoldGameCardsChanged reads the value to
        /// pick how to reload.
        /// </summary>
        private Dictionary<Toggle, object> allToggleDic;
        private bool isFromCardPack;

        /// <summary>
        /// These hold the last value each change handler saw, so a reload happens only on an
        /// off-to-on change. They all start false.
        /// </summary>
        private bool allPreState;
        private bool heroPreState;
        private bool equipPreState;
        private bool propPreState;
        private bool recruitmentPreState;
        private bool taskPreState;
        
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitToggle();

            // Listeners are cleared before adding, so repeated initialization leaves one
            // script-added handler per button.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.onClick.AddListener(() =>
            {
                // When the panel was opened with userData, every form is closed and TopInfoPanel
                // is opened, and MainCanvasPanel opens only in TopInfoPanel's open callback.
                // Otherwise only this panel closes.
                if (isFromCardPack)
                {
                    CoreHotFix.UI.CloseAll(true);
                    CoreHotFix.UI.Open<TopInfoPanel>(OpenMode.Cover, null, (infoPanel) =>
                    {
                        CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
                    });
                }
                else
                {
                    CoreHotFix.UI.Close(this);
                }
            });
            m_BatchSellButton.onClick.RemoveAllListeners();
            m_BatchSellButton.onClick.AddListener(() =>
            {
                m_SellWindowUIGroup.Open();
            });
            m_GoToCardStoreButton.onClick.RemoveAllListeners();
            m_GoToCardStoreButton.onClick.AddListener(() =>
            {
                CoreHotFix.UI.Open<CardStorePanel>(OpenMode.TopSwitch);
            });

            // This subscription is paired with the removal in OnDispose.
            CustomHelper.LifeEventDispatcherRegiter(UIMsg.HoldGameCardsChanged, OnHoldGameCardsChanged);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            
            // Any non-null userData sets this flag; the value itself is never read.
            isFromCardPack = userData != null;
        }

        public override void OnDispose()
        {
            CustomHelper.LifeEventRemoveListener(UIMsg.HoldGameCardsChanged, OnHoldGameCardsChanged);
            
            base.OnDispose();
        }

        /// <summary>
        /// 对toggle做初始化
        /// </summary>
        private void InitToggle()
        {
            // A fresh dictionary is built on each call, so running this again cannot hit a
            // duplicate-key exception from Add.
            allToggleDic = new Dictionary<Toggle, object>();
            allToggleDic.Add(m_AllToggle, true);
            allToggleDic.Add(m_HeroToggle, EnumCardType.Hero);
            allToggleDic.Add(m_PropToggle, EnumCardType.Prop);
            
            m_EquipToggle.isOn = true;
            equipPreState = true;
            
            // Listeners are attached before All is switched on below, so that switch reaches
            // OnAllChange and loads the unfiltered list.
            m_AllToggle.onValueChanged.RemoveAllListeners();
            m_AllToggle.onValueChanged.AddListener(OnAllChange);

            m_HeroToggle.onValueChanged.RemoveAllListeners();
            m_HeroToggle.onValueChanged.AddListener(OnHeroChange);
            
            m_PropToggle.onValueChanged.RemoveAllListeners();
            m_PropToggle.onValueChanged.AddListener(OnPropChange);

            // Setting isOn to the value it already has raises no change event, so this load
            // happens only if All was off.
            m_AllToggle.isOn = true;
            m_HeroToggle.transform.Find("No").gameObject.SetActive(true);
            m_PropToggle.transform.Find("No").gameObject.SetActive(true);
        }

        private void OnAllChange(bool b)
        {
            m_AllToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_AllToggle.transform.Find("No").gameObject.SetActive(!b);
            
            // onValueChanged fires on both on and off. The PreState comparison limits the reload
            // to the off-to-on edge, and each of the handlers below follows the same pattern.
            if (b == true && allPreState != b)
            {
                LoadCards();
            }

            allPreState = b;
        }
        
        private void OnHeroChange(bool b)
        {
            m_HeroToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_HeroToggle.transform.Find("No").gameObject.SetActive(!b);
            
            if (b == true && heroPreState != b)
            {
                LoadCards(EnumCardType.Hero);
            }

            heroPreState = b;
        }
        
        private void OnEquipChange(bool b)
        {
            m_EquipToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_EquipToggle.transform.Find("No").gameObject.SetActive(!b);
            
            if (b == true && equipPreState != b)
            {
                LoadCards(EnumCardType.Equip);
            }

            equipPreState = b;
        }

        private void OnPropChange(bool b)
        {
            m_PropToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_PropToggle.transform.Find("No").gameObject.SetActive(!b);
            
            if (b == true && propPreState != b)
            {
                LoadCards(EnumCardType.Prop);
            }

            propPreState = b;
        }
        
        private void OnRecruitmentChange(bool b)
        {
            m_RecruitmentToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_RecruitmentToggle.transform.Find("No").gameObject.SetActive(!b);
            
            if (b == true && recruitmentPreState != b)
            {
                LoadCards(EnumCardType.Recruitment);
            }

            recruitmentPreState = b;
        }
        
        private void OnTaskChange(bool b)
        {
            m_TaskToggle.transform.Find("Yes").gameObject.SetActive(b);
            m_TaskToggle.transform.Find("No").gameObject.SetActive(!b);
            
            if (b == true && taskPreState != b)
            {
                LoadCards(EnumCardType.SideQuest);
            }

            taskPreState = b;
        }

        /// <summary>
        /// paras is empty for the unfiltered view or holds one EnumCardType. It is passed unchanged
        /// to GetCurCollectDesc, which returns the description, the collected-kind count and the
        /// total.
        /// </summary>
        private void LoadCards(params object[] paras)
        {
            var (tempCurCollectDesc, curKindCount, totalCount) = Life.CurrentLife.GetCurCollectDesc(paras);
            
            m_ProgressDescTextMeshProUGUI.text = tempCurCollectDesc;
            m_ProgressLabelTextMeshProUGUI.text =  $"{curKindCount}/{totalCount}";

            // Multiplying by 1f makes the division floating point, so 3 of 12 gives 0.25 rather
            // than the integer 0.
            UIComponetHelper.SetFavorFill(m_FillImage, curKindCount * 1f / totalCount);

            // The held cards are copied in reverse into a new list, so the sort and filter below
            // never reorder the player's own list.
            List<GameCardItemData> targetFilterList = new List<GameCardItemData>();
            var cardList = Life.CurrentLife.HoldGameCardItems;

            m_ContainDescTextMeshProUGUI.text = $"卡册容量 <size=45><b>{cardList.Count}/30</b></size>";
            
            for (int i = cardList.Count - 1; i >= 0; i--)
            {
                targetFilterList.Add(cardList[i]);
            }
            
            // This sort uses GameCardItemData's default comparer, so the type must implement
            // IComparable or Sort throws InvalidOperationException.
            targetFilterList.Sort();
            
            if (paras.Length == 0)
            {
                Spawner(targetFilterList);
            }
            else
            {
                // Only the first parameter is read as the card type. FindAll keeps the sorted
                // order.
                var cardType = (EnumCardType)paras[0];
                
                var result = targetFilterList.FindAll((o) => o.CardType == cardType);
                Spawner(result);
            }
        }

        private void Spawner(List<GameCardItemData> list)
        {
            // The empty tag follows the filtered list, but batch sell follows all held cards. A
            // tab with no matches can therefore show both at once.
            m_EmptyTagImage.gameObject.SetActive(list.Count == 0);
            m_BatchSellButton.gameObject.SetActive(Life.CurrentLife.HoldGameCardItems.Count > 0);
            
            // scroll clear
            m_ScrollScrollRect.content.ClearChilds();

            // foreach gives a fresh variable per iteration, so each callback opens the info window
            // with the whole filtered list plus its own card.
            foreach (var gameCardItemData in list)
            {
                CustomHelper.LoadGameCardUI(gameCardItemData, m_ScrollScrollRect.content, Vector3.one, null, () =>
                {
                    m_GameCardInfoWindowUIGroup.Open(new KeyValuePair<List<GameCardItemData>, GameCardItemData>(list, gameCardItemData));
                });
            }
        }
        
        private void OnHoldGameCardsChanged(object sender, EventArgs args)
        {
            // The list is reloaded with the filter of the first registered toggle found on, and
            // the loop stops there. If none is on, nothing reloads.
            foreach (var kv in allToggleDic)
            {
                Toggle toggle = kv.Key;
                
                if (toggle.isOn)
                {
                    if (kv.Value is bool)
                    {
                        LoadCards();
                    }
                    else
                    {
                        LoadCards((EnumCardType)kv.Value);                       
                    }
                    
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the same object as the DialogPrefabRectTransform property.
        /// </summary>
        public RectTransform GetDialogPrefab()
        {
            return m_DialogPrefabRectTransform;
        }
    }
}
