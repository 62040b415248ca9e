/*
 * Runs a sell dialog where the player picks card rarities to sell in bulk and sees a live count
 * and price total before confirming. Each open rebuilds per-rarity lists from the current life's
 * held cards, enables only the rarity toggles that have cards, and pre-selects the first enabled
 * toggle. Per-rarity toggle handlers add or remove that rarity from a shared selection list,
 * re-total the summary and keep the All toggle in sync. Confirm passes the selection list to the
 * sell call and closes the window.
 */
using System;
using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Object = UnityEngine.Object;

namespace HotFixUIForm.GameCardCollectPanelNS
{
    public class SellWindowUIGroup : UIGroupBase
    {
        /// <summary>
        /// Held cards grouped by rarity, rebuilt on every open and read by the summary to count
        /// cards and add up sell prices.
        /// </summary>
        private List<GameCardItemData> allNormal;
        private List<GameCardItemData> allColorSide;
        private List<GameCardItemData> allSilverSide;
        private List<GameCardItemData> allSpecialBling;
        private List<GameCardItemData> allLimit;

        /// <summary>
        /// Rarities currently ticked; this is the list handed to the sell call on confirm.
        /// </summary>
        private List<EnumCardRarity> chooseEnumCardRarities;
        /// <summary>
        /// Rarities that have at least one held card, in Normal, ColorSide, SilverSide,
        /// SpecialBling, Limit order.
        /// </summary>
        private List<EnumCardRarity> allInterRarity;
        /// <summary>
        /// Number of rarities with cards; when the selection count equals it, the All toggle is
        /// shown as on.
        /// </summary>
        private int totalInteractableNum;
        [SerializeField]
        private GameCardCollectPanel m_Parent = default;
        [SerializeField]
        private Image m_SellWindowImage = default;
        [SerializeField]
        private TextMeshProUGUI m_CurSummaryTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_RidRectTransform = default;
        [SerializeField]
        private Toggle m_NormalToggle = default;
        [SerializeField]
        private Toggle m_ColorSideToggle = default;
        [SerializeField]
        private Toggle m_SilverSideToggle = default;
        [SerializeField]
        private Toggle m_SpecialBlingToggle = default;
        [SerializeField]
        private Toggle m_LimitedToggle = default;
        [SerializeField]
        private Toggle m_AllToggle = default;
        [SerializeField]
        private Button m_ConfirmButton = default;
        [SerializeField]
        private Button m_CancelSellButton = default;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Clearing before adding keeps exactly one handler even if init runs again on the same
            // buttons.
            m_CancelSellButton.onClick.RemoveAllListeners();
            m_CancelSellButton.onClick.AddListener(() =>
            {
                Close();
            });
            m_ConfirmButton.onClick.RemoveAllListeners();
            m_ConfirmButton.onClick.AddListener(() =>
            {
                // Sells whatever rarities are selected at click time; an empty selection is passed
                // through as is.
                Life.CurrentLife.SellGameCardByRarity(chooseEnumCardRarities);
                Close();
            });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshUI();
        }

        /// <summary>
        /// Listeners are removed first so that resetting toggle states below does not fire the
        /// selection handlers against half-built lists.
        /// </summary>
        private void RefreshUI()
        {
            chooseEnumCardRarities = new List<EnumCardRarity>();
            allInterRarity = new List<EnumCardRarity>();
            List<GameCardItemData> listGameCardItemData = Life.CurrentLife.HoldGameCardItems;
            allNormal = listGameCardItemData.FindAll(o => o.CardRarity == EnumCardRarity.Normal);
            allColorSide = listGameCardItemData.FindAll(o => o.CardRarity == EnumCardRarity.ColorSide);
            allSilverSide = listGameCardItemData.FindAll(o => o.CardRarity == EnumCardRarity.SilverSide);
            allSpecialBling = listGameCardItemData.FindAll(o => o.CardRarity == EnumCardRarity.SpecialBling);
            allLimit = listGameCardItemData.FindAll(o => o.CardRarity == EnumCardRarity.Limit);
            m_NormalToggle.onValueChanged.RemoveAllListeners();
            m_ColorSideToggle.onValueChanged.RemoveAllListeners();
            m_SilverSideToggle.onValueChanged.RemoveAllListeners();
            m_SpecialBlingToggle.onValueChanged.RemoveAllListeners();
            m_LimitedToggle.onValueChanged.RemoveAllListeners();
            m_AllToggle.onValueChanged.RemoveAllListeners();
            totalInteractableNum = 0;
            
            // A rarity toggle is enabled only if it has cards, e.g. zero Limit cards leaves the
            // Limited toggle disabled and out of the All selection.
            m_NormalToggle.interactable = allNormal.Count > 0;
            if (allNormal.Count > 0)
            {
                totalInteractableNum++;
                allInterRarity.Add(EnumCardRarity.Normal);
            }
            m_ColorSideToggle.interactable = allColorSide.Count > 0;
            if (allColorSide.Count > 0)
            {
                totalInteractableNum++;
                allInterRarity.Add(EnumCardRarity.ColorSide);
            }
            m_SilverSideToggle.interactable = allSilverSide.Count > 0;
            if (allSilverSide.Count > 0)
            {
                totalInteractableNum++;
                allInterRarity.Add(EnumCardRarity.SilverSide);
            }
            m_SpecialBlingToggle.interactable = allSpecialBling.Count > 0;
            if (allSpecialBling.Count > 0)
            {
                totalInteractableNum++;
                allInterRarity.Add(EnumCardRarity.SpecialBling);
            }
            m_LimitedToggle.interactable = allLimit.Count > 0;
            if (allLimit.Count > 0)
            {
                totalInteractableNum++;
                allInterRarity.Add(EnumCardRarity.Limit);
            }
            
            // needJudge false turns every rarity toggle off, including disabled ones, so no tick
            // from a previous open survives.
            SetAllToggle(false,false);
            m_AllToggle.isOn = false;

            m_NormalToggle.onValueChanged.AddListener(NormalToggleChange);
            m_ColorSideToggle.onValueChanged.AddListener(ColorSideToggleChange);
            m_SilverSideToggle.onValueChanged.AddListener(SilverSideToggleChange);
            m_SpecialBlingToggle.onValueChanged.AddListener(SpecialBlingToggleChange);
            m_LimitedToggle.onValueChanged.AddListener(LimitedToggleChange);
            m_AllToggle.onValueChanged.AddListener(AllToggleChange);
            // With handlers attached again, switching on the first enabled Toggle child in
            // hierarchy order fires its handler, which seeds the selection and refreshes the
            // summary text.
            for (int i = 0; i < m_RidRectTransform.childCount; i++)
            {
                Toggle toggle = m_RidRectTransform.GetChild(i)
                    .GetComponent<Toggle>();
                if (toggle.interactable)
                {
                    toggle.isOn = true;
                    break;
                }
            }
        }

        private void NormalToggleChange(bool b)
        {
            ChooseRarity(EnumCardRarity.Normal, b);
        }  
        private void ColorSideToggleChange(bool b)
        {
            ChooseRarity(EnumCardRarity.ColorSide, b);
        }
        private void SilverSideToggleChange(bool b)
        {
            ChooseRarity(EnumCardRarity.SilverSide, b);
        }
        private void SpecialBlingToggleChange(bool b)
        {
            ChooseRarity(EnumCardRarity.SpecialBling, b);
        }
        private void LimitedToggleChange(bool b)
        {
            ChooseRarity(EnumCardRarity.Limit, b);
        }
        /// <summary>
        /// Setting each enabled rarity toggle fires its own handler first; the selection list is
        /// then replaced or cleared here and the summary redrawn once more.
        /// </summary>
        private void AllToggleChange(bool b)
        {
            SetAllToggle(b);
            if (b)
            {
                chooseEnumCardRarities = allInterRarity;
            }
            else
            {
                chooseEnumCardRarities.Clear();
            }
            RefreshSummaryDesc();
        }
        /// <summary>
        /// With needJudge true only enabled toggles change, so disabled rarities can never be
        /// ticked through the All toggle.
        /// </summary>
        private void SetAllToggle(bool b,bool needJudge=true)
        {
            if (m_NormalToggle.interactable||!needJudge)
            {
                m_NormalToggle.isOn = b;
            }
            if (m_ColorSideToggle.interactable|| !needJudge)
            {
                m_ColorSideToggle.isOn = b;
            }
            if (m_SilverSideToggle.interactable|| !needJudge)
            {
                m_SilverSideToggle.isOn = b;
            }
            if (m_SpecialBlingToggle.interactable|| !needJudge)
            {
                m_SpecialBlingToggle.isOn = b;
            }
            if (m_LimitedToggle.interactable|| !needJudge)
            {
                m_LimitedToggle.isOn =  b;
            }
        }
        /// <summary>
        /// Contains check keeps a rarity from being added twice when its toggle reports on
        /// repeatedly.
        /// </summary>
        private void ChooseRarity(EnumCardRarity cardRarity, bool choose)
        {
            if (choose)
            {
                if(!chooseEnumCardRarities.Contains(cardRarity))chooseEnumCardRarities.Add(cardRarity);
            }
            else
            {
                chooseEnumCardRarities.Remove(cardRarity);
            }
            RefreshSummaryDesc();
            // The All handler is detached while its state is synced, otherwise setting isOn would
            // run AllToggleChange and flip every rarity toggle. For example, with three enabled
            // rarities, ticking the third makes the count 3 equal to 3 and shows All as on without
            // cascading.
            m_AllToggle.onValueChanged.RemoveAllListeners();
            m_AllToggle.isOn = totalInteractableNum == chooseEnumCardRarities.Count;
            m_AllToggle.onValueChanged.AddListener(AllToggleChange);
        }

        /// <summary>
        /// Adds up card count and sell price over the selected rarities using the lists cached at
        /// open, not live holdings. For example, Normal selected with two cards priced 10 and 15
        /// gives a count of 2 and a total of 25.
        /// </summary>
        private void RefreshSummaryDesc()
        {
            int totalHoldNum = 0;
            // Kept as long so large totals from many cards do not overflow an int.
            long totalMoney = 0;
            foreach (EnumCardRarity i in chooseEnumCardRarities)
            {
                switch (i)
                {
                    case EnumCardRarity.Normal:
                        totalHoldNum += allNormal.Count;
                        allNormal.ForEach(o => { totalMoney += o.SellPrice; });
                        break;
                    case EnumCardRarity.ColorSide:
                        totalHoldNum += allColorSide.Count;
                        allColorSide.ForEach(o => { totalMoney += o.SellPrice; });
                        break;
                    case EnumCardRarity.SilverSide:
                        totalHoldNum += allSilverSide.Count;
                        allSilverSide.ForEach(o => { totalMoney += o.SellPrice; });
                        break;
                    case EnumCardRarity.SpecialBling:
                        totalHoldNum += allSpecialBling.Count;
                        allSpecialBling.ForEach(o => { totalMoney += o.SellPrice; });
                        break;
                    case EnumCardRarity.Limit:
                        totalHoldNum += allLimit.Count;
                        allLimit.ForEach(o => { totalMoney += o.SellPrice; });
                        break;
                    default:
                        // Any rarity outside the five handled here stops the refresh with an
                        // exception rather than being counted as zero.
                        throw new ArgumentOutOfRangeException();
                }
            }
            // Shows the selected card count and the expected income, both passed through the money
            // formatter and styled with rich-text tags.
            m_CurSummaryTextMeshProUGUI.text =
                $"当前已选中<color=white><b><size=36>{CustomHelper.MoneyFormat(totalHoldNum)}</size></b></color>张\n预计获得收益<color=white><b><size=36>{CustomHelper.MoneyFormat(totalMoney)}</size></b></color>元";
        }

        /// <summary>
        /// Binds serialized references by child path, so renaming or moving these children under
        /// Root/Container breaks the lookups; the rarity toggles must sit under Rid for the
        /// pre-select loop to find them.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_SellWindowImage = Transform.GetComponent<Image>();
            m_CurSummaryTextMeshProUGUI = Transform.Find("Root/Container/CurSummary").GetComponent<TextMeshProUGUI>();
            m_RidRectTransform = Transform.Find("Root/Container/Rid").GetComponent<RectTransform>();
            m_NormalToggle = Transform.Find("Root/Container/Rid/Normal").GetComponent<Toggle>();
            m_ColorSideToggle = Transform.Find("Root/Container/Rid/ColorSide").GetComponent<Toggle>();
            m_SilverSideToggle = Transform.Find("Root/Container/Rid/SilverSide").GetComponent<Toggle>();
            m_SpecialBlingToggle = Transform.Find("Root/Container/Rid/SpecialBling").GetComponent<Toggle>();
            m_LimitedToggle = Transform.Find("Root/Container/Rid/Limited").GetComponent<Toggle>();
            m_AllToggle = Transform.Find("Root/Container/Rid/All").GetComponent<Toggle>();
            m_ConfirmButton = Transform.Find("Root/Container/Confirm").GetComponent<Button>();
            m_CancelSellButton = Transform.Find("Root/Container/CancelSell").GetComponent<Button>();
        }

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

        /// <summary>
        /// Stores the owning collect panel reference for this group.
        /// </summary>
        public virtual void BindParent(GameCardCollectPanel parent)
        {
            m_Parent = parent;
        }
    }
}
