/*
 * Lets the player choose one membership card in a gym sub-panel and buy it. Each card toggle
 * writes a card type into TempCardType, and its setter enables the buy button only for a type
 * above None. The buy handler shows a prompt dialog for None, plays a reward ad and then buys for
 * the ad card, or buys directly for the other cards. After a purchase attempt the group closes
 * and, if the purchase succeeded, asks the parent GymPanel to open its confirm window. The
 * controls wired in OnInit are the ones InstallField looks up, and m_Parent must be bound before a
 * purchase.
 */
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Wingjoy.Framework.Runtime.CoreMain;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static SecondLife.Data.Life;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using SecondLife.Game.LifeAudio;
using Newtonsoft.Json;
using UnityEngine.EventSystems;
using SecondLife.Game.LifeDialog;
using SecondLife.API;
using UnityEngine.Events;

namespace HotFixUIForm.GymPanelNS
{
    //===================添加自定义包==============
    //==============以下不要修改===========Creat=ChooseMembershipCardUIGroup===========GUID=c92507a2-9ee2-471b-9da3-1ec1aed20873===============
    /// <summary>[ChooseMembershipCardUIGroup] UI视图事件接口类。</summary>
    public partial class ChooseMembershipCardUIGroup : UIGroupBase
    {
        /// <summary>InstallField后初始化。</summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // BindCardBtns and the lines below clear each control's listeners before adding one,
            // so running init a second time still leaves one handler per control rather than two.
            BindCardBtns();
            m_BuyCardButton.onClick.RemoveAllListeners();
            m_BuyCardButton.AddListenerWithAudio(OnBuyCardClick);
            m_ReturnChooseCardButton.onClick.RemoveAllListeners();
            m_ReturnChooseCardButton.AddListenerWithAudio(() =>
            {
                Close();
            });
        }


        /// <summary>打开后调用。</summary>
        /// <param name="userData">自定义数据。</param>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // OnOpen runs on every opening, unlike OnInit, so the reset repeats on each visit.
            ResetWindow();
        }

        /// <summary>
        /// Holds the chosen card as the integer value of EnumMembershipCardType, where None means
        /// nothing is chosen; write it through TempCardType so the buy button stays in step.
        /// </summary>
        private int tempCardType = (int) EnumMembershipCardType.None;
        
        /// <summary>
        /// The setter calls OnChooseCard on every assignment, even when the new value equals the
        /// old one.
        /// </summary>
        public int TempCardType
        {
            get
            {
                return tempCardType;
            }
            set
            {
                tempCardType = value;
                OnChooseCard(value);
            }
        }
        
        void OnChooseCard(int value)
        {
            // A plain numeric comparison: the button is enabled for any card type numbered above
            // None and disabled for None itself.
            m_BuyCardButton.interactable = value > (int) EnumMembershipCardType.None;
        }
        
        private void ResetWindow()
        {
            // Setting isOn to false fires onValueChanged only for a toggle that was on, so only
            // that toggle's handler runs here; it sets the type to None and updates the ad icon.
            m_CardThreeYearToggle.isOn = false;
            m_CardFiveYearToggle.isOn = false;
            m_CardSevenYearToggle.isOn = false;
            m_CardTenYearToggle.isOn = false;
            m_CardLifeTimeToggle.isOn = false;
            m_AdsCardToggle.isOn = false;
            // Goes through the property rather than the field, so the buy button is disabled again
            // each time the window opens. The ad toggle is switched off here too, so it cannot stay
            // on from a previous opening.
            TempCardType =  (int) EnumMembershipCardType.None;
        }

        /// <summary>
        /// Each toggle gets its own handler, which maps on to that toggle's card type and off to
        /// None.
        /// </summary>
        private void BindCardBtns()
        {
            m_CardThreeYearToggle.onValueChanged.RemoveAllListeners();
            m_CardThreeYearToggle.onValueChanged.AddListener(OnCardThreeYearValueChanged);
            m_CardFiveYearToggle.onValueChanged.RemoveAllListeners();
            m_CardFiveYearToggle.onValueChanged.AddListener(OnCardFiveYearValueChanged);
            m_CardSevenYearToggle.onValueChanged.RemoveAllListeners();
            m_CardSevenYearToggle.onValueChanged.AddListener(OnCardSevenYearValueChanged);
            m_CardTenYearToggle.onValueChanged.RemoveAllListeners();
            m_CardTenYearToggle.onValueChanged.AddListener(OnCardTenYearValueChanged);
            m_CardLifeTimeToggle.onValueChanged.RemoveAllListeners();
            m_CardLifeTimeToggle.onValueChanged.AddListener(OnCardLifeTimeYearValueChanged);
            m_AdsCardToggle.onValueChanged.RemoveAllListeners();
            m_AdsCardToggle.onValueChanged.AddListener(OnAdCardChanged);
        }

        void OnCardThreeYearValueChanged(bool b)
        {
            // Each handler writes from its own on/off flag, so when one toggle turns off and
            // another turns on, whichever event fires last decides TempCardType; a later off event
            // would leave it at None.
            TempCardType = b ? (int) EnumMembershipCardType.ThreeYearCard : (int) EnumMembershipCardType.None;
            // AdIconBg is looked up by name under the buy button on every change and hidden for
            // paid cards; if that child is absent, Find returns null and this line throws.
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(false);
        }

        void OnCardFiveYearValueChanged(bool b)
        {
            TempCardType = b ? (int) ( EnumMembershipCardType.FiveYearCard) : (int) EnumMembershipCardType.None;
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(false);
        }
        
        void OnCardSevenYearValueChanged(bool b)
        {
            TempCardType = b ? (int) ( EnumMembershipCardType.SevenYearCard) : (int) EnumMembershipCardType.None ;
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(false);
        }
        
        void OnCardTenYearValueChanged(bool b)
        {
            TempCardType = b ? (int) ( EnumMembershipCardType.TenYearCard) : (int) EnumMembershipCardType.None;
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(false);
        }
        
        void OnCardLifeTimeYearValueChanged(bool b)
        {
            TempCardType = b ? (int) ( EnumMembershipCardType.MyLifeCard) : (int) EnumMembershipCardType.None;
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(false);
        }
        
        void OnAdCardChanged(bool b)
        {
            TempCardType = b ? (int) ( EnumMembershipCardType.ADSCard) : (int) EnumMembershipCardType.None;
            // Unlike the other handlers, this one shows AdIconBg for both on and off, so after
            // this toggle turns off the icon's state depends on which handler fires next.
            m_BuyCardButton.transform.Find("AdIconBg").gameObject.SetActive(true);
        }

        void OnBuyCardClick()
        {
            // The case where no card is chosen: a system dialog asks the player to pick a card,
            // and nothing is bought.
            if(TempCardType == (int) EnumMembershipCardType.None)
            {
                DialogFactory.Dialog(EnumDialogType.System, EnumDialogStyle.Normal)
                    .SetTitle(Loc.GS("[Gym.MembershipCard]"))
                    .AddText(Loc.GS("[Gym.ChoseCard]"))
                    .Show(EnumDialogPriorityType.Guide, null, EnumSfxAudio.HospataleRefuse);
            }
            else if (TempCardType == (int) EnumMembershipCardType.ADSCard)
            {
                //播放广告
                CustomHelper.ShowReward("健身卡",()=>
                {
                    // Runs inside the reward callback, so TempCardType is read when the callback
                    // runs, not when the button was clicked; the purchase and the close happen
                    // only if ShowReward invokes this callback.
                    bool b = CurrentLife.BuyCard(TempCardType, m_Parent.OnMyMembersipInfoChanged);
                    // Closes whatever BuyCard returned; the confirm window opens only when it
                    // returned true.
                    Close();
                    if (b)
                    {
                        m_Parent.OpenConfirmCardWindow();
                    }
                });
            }
            else
            {
                // Paid cards are bought with no ad; as in the ad branch, BuyCard also receives the
                // parent's membership-info callback.
                bool b = CurrentLife.BuyCard(TempCardType, m_Parent.OnMyMembersipInfoChanged);
                Close();
                if (b)
                {
                    m_Parent.OpenConfirmCardWindow();
                }
            }
        }
        
        //===================添加自定义包==============
        //==============以下请勿删除=====Creat=ChooseMembershipCardUIGroup=========GUID=c92507a2-9ee2-471b-9da3-1ec1aed20873===============
        #region InstallField
        [SerializeField] private GymPanel m_Parent;
        [SerializeField] private Image m_RootImage = null;
        [SerializeField] private Toggle m_CardThreeYearToggle = null;
        [SerializeField] private Image m_CardThreeYearChoosedImage = null;
        [SerializeField] private Toggle m_CardFiveYearToggle = null;
        [SerializeField] private TextMeshProUGUI m_CardFiveYearExperienceNumTextMeshProUGUI = null;
        [SerializeField] private Image m_CardFiveYearChoosedImage = null;
        [SerializeField] private Toggle m_CardSevenYearToggle = null;
        [SerializeField] private TextMeshProUGUI m_CardSevenYearExperienceNumTextMeshProUGUI = null;
        [SerializeField] private Image m_CardSevenYearChoosedImage = null;
        [SerializeField] private Toggle m_CardTenYearToggle = null;
        [SerializeField] private TextMeshProUGUI m_CardTenYearExperienceNumTextMeshProUGUI = null;
        [SerializeField] private Image m_CardTenYearChoosedImage = null;
        [SerializeField] private Toggle m_CardLifeTimeToggle = null;
        [SerializeField] private Image m_CardLifeTimeChoosedImage = null;
        [SerializeField] private Toggle m_AdsCardToggle = null;
        [SerializeField] private Image m_AdsCardChoosedImage = null;
        [SerializeField] private TextMeshProUGUI m_AdCardNumTextMeshProUGUI = null;
        [SerializeField] private Button m_BuyCardButton = null;
        [SerializeField] private Button m_ReturnChooseCardButton = null;
        /// <summary>相当与Awake。</summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each lookup is a path under this group's Transform; a path that does not match the
            // hierarchy makes Find return null and the GetComponent call throw, so renaming a
            // child in the prefab needs the matching path changed here.
            m_RootImage = Transform.Find("Root").GetComponent<Image>();
            m_CardThreeYearToggle = Transform.Find("Root/CardThreeYear").GetComponent<Toggle>();
            m_CardThreeYearChoosedImage = Transform.Find("Root/CardThreeYear/CardThreeYearChoosed").GetComponent<Image>();
            m_CardFiveYearToggle = Transform.Find("Root/CardFiveYear").GetComponent<Toggle>();
            m_CardFiveYearExperienceNumTextMeshProUGUI = Transform.Find("Root/CardFiveYear/CardFiveYearExperienceNumRoot/CardFiveYearExperienceNum").GetComponent<TextMeshProUGUI>();
            m_CardFiveYearChoosedImage = Transform.Find("Root/CardFiveYear/CardFiveYearChoosed").GetComponent<Image>();
            m_CardSevenYearToggle = Transform.Find("Root/CardSevenYear").GetComponent<Toggle>();
            m_CardSevenYearExperienceNumTextMeshProUGUI = Transform.Find("Root/CardSevenYear/CardSevenYearExperienceNumRoot/CardSevenYearExperienceNum").GetComponent<TextMeshProUGUI>();
            m_CardSevenYearChoosedImage = Transform.Find("Root/CardSevenYear/CardSevenYearChoosed").GetComponent<Image>();
            m_CardTenYearToggle = Transform.Find("Root/CardTenYear").GetComponent<Toggle>();
            m_CardTenYearExperienceNumTextMeshProUGUI = Transform.Find("Root/CardTenYear/CardTenYearExperienceNumRoot/CardTenYearExperienceNum").GetComponent<TextMeshProUGUI>();
            m_CardTenYearChoosedImage = Transform.Find("Root/CardTenYear/CardTenYearChoosed").GetComponent<Image>();
            m_CardLifeTimeToggle = Transform.Find("Root/CardLifeTime").GetComponent<Toggle>();
            m_CardLifeTimeChoosedImage = Transform.Find("Root/CardLifeTime/CardLifeTimeChoosed").GetComponent<Image>();
            m_AdsCardToggle = Transform.Find("Root/AdsCard").GetComponent<Toggle>();
            m_AdsCardChoosedImage = Transform.Find("Root/AdsCard/AdsCardChoosed").GetComponent<Image>();
            m_AdCardNumTextMeshProUGUI = Transform.Find("Root/AdsCard/AdCardNumRoot/AdCardNum").GetComponent<TextMeshProUGUI>();
            // AdIconBg must be a direct child of Root/BuyCard, because the card handlers find it
            // by its bare name on this button's transform.
            m_BuyCardButton = Transform.Find("Root/BuyCard").GetComponent<Button>();
            // ReturnChooseCard is looked up beside Root, not inside it.
            m_ReturnChooseCardButton = Transform.Find("ReturnChooseCard").GetComponent<Button>();
        }

        /// <summary>初始化子item。</summary>
        /// <param name="userData">自定义数据。</param>
        public override void InitSubUIGroup( object userData )
        {
            base.InitSubUIGroup( userData );
        }

        /// <summary>主业务逻辑，每帧执行。</summary>
        public override void UpdateSubUIGroup()
        {
            // Per the summary this runs every frame; this group adds nothing beyond the base call.
            base.UpdateSubUIGroup();
        }

        /// <summary>打开时调用。</summary>
        /// <param name="userData">自定义数据。</param>
        public override void OpenSubUIGroup( object userData )
        {
            base.OpenSubUIGroup( userData );
        }

        /// <summary>隐藏时调用。</summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        /// <summary>注入父级。</summary>
        public virtual void BindParent(GymPanel parent) { m_Parent = parent; }
        #endregion
    }
}
