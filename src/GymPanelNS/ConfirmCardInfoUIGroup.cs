/*
 * Shows a confirmation dialog for the player's current gym membership card, reading the card data
 * from the parent panel set through BindParent. InstallField resolves the child widgets by path,
 * OnInit binds the two buttons, and each OnOpen rebuilds every text from the parent's membership
 * info, so the dialog matches the card at that moment. A Lifetime card hides the card option, the
 * limited-time sale panel and the remaining-time label. Any other card shows them, and ticking the
 * option turns the confirm button from an acknowledgement into a purchase that runs as the dialog
 * closes.
 */
using Cysharp.Threading.Tasks;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using DG.Tweening;
using TMPro;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
namespace HotFixUIForm.GymPanelNS
{
    public class ConfirmCardInfoUIGroup : UIGroupBase {
        
        
        /// <summary>
        /// Supplies MyMembersipInfo and the callback passed to BuyCard; nothing here checks it for
        /// null, so BindParent must run before the group opens or LoadUI throws.
        /// </summary>
        [SerializeField]
        private GymPanel m_Parent;
        [SerializeField]
        private UnityEngine.UI.Image m_RootImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_SubTitleTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_LeftTimeLabelTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_ShouldKnowTextMeshProUGUI;
        [SerializeField]
        private UnityEngine.UI.Button m_CardLifeTimeButton;
        /// <summary>
        /// Its activeSelf flag is the only record of whether the card option is chosen; both button
        /// handlers read it instead of a separate bool.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image m_CardTenYearChoosedImage;
        [SerializeField]
        private UnityEngine.UI.Button m_ConfirmCardBtnButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_ConfirmCardLabelTextMeshProUGUI;
        [SerializeField]
        private UnityEngine.RectTransform m_LimitedTimeSaleRectTransform;

        /// <summary>
        /// Buttons are bound on init rather than on open, so handlers are attached once and are not
        /// added again on each reopen.
        /// </summary>
        public override void OnInit(object userData) {
            base.OnInit(userData);
            BindBtns();
        }

        public override void OnOpen(object userData) {
            base.OnOpen(userData);
            LoadUI();
        }

        private void LoadUI()
        {
            // Resets the selection mark and the confirm label first, so a dialog reopened after
            // the option was ticked starts unticked with the acknowledgement text.
            m_CardTenYearChoosedImage.gameObject.SetActive(false);
            m_ConfirmCardLabelTextMeshProUGUI.text = SecondLife.Definition.ConstantVariable.Constant.LocStr.ISee;
            // Only EnumGymMembershipCard.Lifetime counts as a life card; every other card type
            // takes the else branch below.
            bool isLifeCard = m_Parent.MyMembersipInfo.MembershipCardType == EnumGymMembershipCard.Lifetime;
            m_LimitedTimeSaleRectTransform.gameObject.SetActive(!isLifeCard);
            m_CardLifeTimeButton.gameObject.SetActive(!isLifeCard);
            if (isLifeCard)
            {
                m_LeftTimeLabelTextMeshProUGUI.gameObject.SetActive(false);
                m_ShouldKnowTextMeshProUGUI.text = CoreMain.Loc.GS("[GymPanel.LifeTimeShouldKnow]");
            }
            else
            {
                // The format receives two arguments, in order: the card name, then YearLeft.
                m_LeftTimeLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[MembershipCard.CardInfoFormat]"), m_Parent.MyMembersipInfo.MembershipCardName, m_Parent.MyMembersipInfo.YearLeft);
                m_LeftTimeLabelTextMeshProUGUI.gameObject.SetActive(true);
                // ExperienceCardNum is the single argument of the non-lifetime notice format.
                m_ShouldKnowTextMeshProUGUI.text= string.Format(CoreMain.Loc.GS("[GymPanel.NotLifeTimeShouldKnowFormat]"),m_Parent.MyMembersipInfo.ExperienceCardNum);
            }
            // Any gender other than Male selects the female respect format; the player's FullName
            // is its only argument.
            m_SubTitleTextMeshProUGUI.text = string.Format(LifePlayer.SelfPlayer.Gender == EnumGender.Male
                ? CoreMain.Loc.GS("[RespectFormat.male]")
                : CoreMain.Loc.GS("[RespectFormat.female]"), LifePlayer.SelfPlayer.FullName);
        }

        private void BindBtns()
        {
            m_CardLifeTimeButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_CardLifeTimeButton, () =>
            {
                // Flips the mark on each click: hidden becomes shown and the label becomes Buy;
                // shown becomes hidden and the label returns to ISee.
                bool state = !m_CardTenYearChoosedImage.gameObject.activeSelf;
                m_CardTenYearChoosedImage.gameObject.SetActive(state);
                m_ConfirmCardLabelTextMeshProUGUI.text = state ? SecondLife.Definition.ConstantVariable.Constant.LocStr.Buy : SecondLife.Definition.ConstantVariable.Constant.LocStr.ISee;
            });
            m_ConfirmCardBtnButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmCardBtnButton, () =>
            {
                // Closing first does not lose the choice, because activeSelf reflects the mark's
                // own flag and ignores whether its parents are active.
                Close();
                if (m_CardTenYearChoosedImage.gameObject.activeSelf)
                {
                    // Buys only when the mark is shown, passing the parent's
                    // OnMyMembersipInfoChanged as the callback; with the mark hidden the button
                    // only closes the dialog.
                    Life.CurrentLife.BuyCard(4,m_Parent.OnMyMembersipInfoChanged);
                }
            });
        }
        #region Methods

        public override void InstallField() {
            base.InstallField();
            // Each lookup uses a fixed path under this group's transform; if a node is renamed,
            // Find returns null and the chained .transform call throws.
            this.m_RootImage = this.Transform.Find("Root").transform.GetComponent<UnityEngine.UI.Image>();
            this.m_SubTitleTextMeshProUGUI = this.Transform.Find("Root/SubTitle").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_LeftTimeLabelTextMeshProUGUI = this.Transform.Find("Root/LeftTimeLabel").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_ShouldKnowTextMeshProUGUI = this.Transform.Find("Root/ShouldKnow").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_CardLifeTimeButton = this.Transform.Find("Root/CardLifeTime").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_CardTenYearChoosedImage = this.Transform.Find("Root/CardLifeTime/CardTenYearChoosed").transform.GetComponent<UnityEngine.UI.Image>();
            this.m_ConfirmCardBtnButton = this.Transform.Find("Root/ConfirmCardBtn").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_ConfirmCardLabelTextMeshProUGUI = this.Transform.Find("Root/ConfirmCardBtn/ConfirmCardLabel").transform.GetComponent<TMPro.TextMeshProUGUI>();
            this.m_LimitedTimeSaleRectTransform = this.Transform.Find("Root/LimitedTimeSale").transform.GetComponent<UnityEngine.RectTransform>();
        }

        public override void InitSubUIGroup(object userData) {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup() {
            base.UpdateSubUIGroup();
        }
        
        public override void OpenSubUIGroup(object userData) {
            base.OpenSubUIGroup(userData);
        }
        
        public override void DisposeSubUIGroup() {
            base.DisposeSubUIGroup();
        }

        /// <summary>
        /// Stores the owning panel whose membership info and change callback this group depends on.
        /// </summary>
        public virtual void BindParent(GymPanel parent)
        {
            m_Parent = parent;
        }
        #endregion
    }
}
