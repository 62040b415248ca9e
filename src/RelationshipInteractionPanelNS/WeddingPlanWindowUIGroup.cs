/*
 * Lets the player plan a wedding by choosing a venue, a scale of guests and a honeymoon city from
 * three dropdowns. A cost built from those choices is shown, and on confirmation the player is
 * charged and the wedding screen opens. The dropdown listeners keep the three choice fields and
 * the shown cost up to date. On confirm, the cost is checked against the player's money before
 * WeddingConfirm and the panel switch happen.
 */
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;

namespace HotFixUIForm.RelationshipInteractionPanelNS
{
    public class WeddingPlanWindowUIGroup : UIGroupBase
    {
        #region XILUtils自动生成代码，请勿手动编辑
        [SerializeField] private RelationshipInteractionPanel m_Parent;
        [SerializeField] private UnityEngine.UI.Image m_RootImage;
        [SerializeField] private TMPro.TextMeshProUGUI m_CostTextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_ReadyButton;
        [SerializeField] private UnityEngine.UI.Button m_LetMeThinkButton;
        [SerializeField] private TMPro.TMP_Dropdown m_DropdownChoosePlaceTMP_Dropdown;
        [SerializeField] private TMPro.TMP_Dropdown m_DropdownChoosePeopleTMP_Dropdown;
        [SerializeField] private TMPro.TMP_Dropdown m_DropdownChooseHoneyMoonPlaceTMP_Dropdown;

        public override void InstallField()
        {
            base.InstallField();
            m_RootImage =
                Transform.Find("Root").GetComponent<UnityEngine.UI.Image>();
            m_CostTextMeshProUGUI =
                Transform.Find("Root/Cost").GetComponent<TMPro.TextMeshProUGUI>();
            m_ReadyButton =
                Transform.Find("Root/Ready").GetComponent<UnityEngine.UI.Button>();
            m_LetMeThinkButton =
                Transform.Find("Root/LetMeThink").GetComponent<UnityEngine.UI.Button>();
            m_DropdownChoosePlaceTMP_Dropdown =
                Transform.Find("Root/DropdownChoosePlace").GetComponent<TMPro.TMP_Dropdown>();
            m_DropdownChoosePeopleTMP_Dropdown =
                Transform.Find("Root/DropdownChoosePeople").GetComponent<TMPro.TMP_Dropdown>();
            m_DropdownChooseHoneyMoonPlaceTMP_Dropdown =
                Transform.Find("Root/DropdownChooseHoneyMoonPlace").GetComponent<TMPro.TMP_Dropdown>();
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
        public virtual void BindParent(RelationshipInteractionPanel parent)
        {
            m_Parent = parent;
        }
        #endregion

        #region 这是脚本自动生成的代码
        //婚礼总花费
        private long SumMoney;
        //婚礼地点(1:法院,2:教堂)
        int MarriagePlace;
        //婚礼规模（0:简单(不邀请人),1:一般,2:盛大）
        int MarriagePeople;
        //婚礼盛大程度(1:小县城,2:地级市,3:省会)
        int MarriageCity;
        /// <summary>
        /// Dropdowns keep their selection between opens, and the listeners fire only on change, so
        /// the fields are read back before the cost is recalculated.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            InitUI();
            CalMarriageMoney();
        }
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            BindBtns();
            // Dropdown indices are zero-based and places start at 1, hence the +1. The cost is
            // recalculated when this changes.
            m_DropdownChoosePlaceTMP_Dropdown.onValueChanged.AddListener((int value) =>
            {
                MarriagePlace = value + 1;
                CalMarriageMoney();
            });
            // The guest scale keeps the raw zero-based index, because its values start at 0.
            m_DropdownChoosePeopleTMP_Dropdown.onValueChanged.AddListener((int value) =>
            {
                MarriagePeople = value;
                CalMarriageMoney();
            });
            // Cities are numbered from 1, so the index is shifted by one like the venue.
            m_DropdownChooseHoneyMoonPlaceTMP_Dropdown.onValueChanged.AddListener((int value) =>
            {
                MarriageCity = value + 1;
                CalMarriageMoney();
            });
        }
        /// <summary>
        /// Reads the choices from the current dropdown selections each time the window opens.
        /// </summary>
        private void InitUI()
        {
            MarriagePlace = m_DropdownChoosePlaceTMP_Dropdown.value + 1;
            MarriagePeople = m_DropdownChoosePeopleTMP_Dropdown.value;
            MarriageCity = m_DropdownChooseHoneyMoonPlaceTMP_Dropdown.value + 1;
        }
        // 计算婚礼所需要的金钱
        private void CalMarriageMoney()
        {
            // The city is the largest term and the venue the smallest. For example, city 2, guest
            // scale 1 and venue 1 give 20000 + 1000 + 100 = 21100.
            SumMoney = MarriageCity * 10000 + MarriagePeople * 1000 + MarriagePlace * 100;
            m_CostTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[CostFormat]"), CustomHelper.MoneyFormat(SumMoney));
        }
        //按钮绑定
        private void BindBtns()
        {
            // Clearing listeners before adding them keeps a second BindBtns call from firing
            // OnReadyClick twice.
            m_ReadyButton.onClick.RemoveAllListeners();
            m_ReadyButton.AddListenerWithAudio(OnReadyClick, false);

            m_LetMeThinkButton.onClick.RemoveAllListeners();
            m_LetMeThinkButton.AddListenerWithAudio(() =>
            {
                Close();
            }, false);
        }
        private void OnReadyClick()
        {
            // 检测是否够钱结婚
            if (SumMoney > LifePlayer.SelfPlayer.Money.Value)
            {
                // When money is short, only this dialog is shown. The window stays open so the
                // player can pick cheaper options.
                DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[WeddingPlan]")).AddText(CoreMain.Loc.GS("[Wedding.LackMoney]")).AddOption(Constant.LocStr.LetMeThink).Show();
                return;
            }
            // 结婚确认后事件
            Close();
            // The charge uses the SumMoney from the last recalculation, which matches the cost
            // label.
            LifePlayer.WeddingConfirm(LifePlayer.SelfPlayer, SumMoney, MarriagePeople);
            // The panel receives a positional list of boxed values: the partner, venue, guest
            // scale and city. Their order must match what WeddingPanel reads.
            CoreHotFix.UI.Open<WeddingPanel>(OpenMode.TopSwitch, new List<object>() { m_Parent.CurrentPlayer, MarriagePlace, MarriagePeople, MarriageCity });
        }
        #endregion
    }
}
