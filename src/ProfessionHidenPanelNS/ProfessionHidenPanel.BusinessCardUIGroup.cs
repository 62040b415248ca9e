/*
 * Shows the player's business card in a profession panel sub-group. InstallField resolves each UI
 * element by its child path, and must run before OnInit and the refresh methods use those fields.
 * RefreshBusinessCard fills the text fields from the player's career-path data through localized
 * format strings. RefreshPersonHeadRaw loads the professional ID photo asynchronously. OnInit
 * wires the career-tree button and subscribes to this player's job-change and city-change
 * messages, so the job name and address lines update in place afterwards.
 */
using System;
using CatLib;
using Cysharp.Threading.Tasks;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.Abstract;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using CoreMain = Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm.ProfessionHidenPanelNS
{
    public class BusinessCardUIGroup : UIGroupBase
    {
        [SerializeField]
        private ProfessionHidenPanel m_Parent;

        [SerializeField]
        private RawImage m_PersonHeadRawImage;

        [SerializeField]
        private TextMeshProUGUI m_PlayerNameTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_JobNameTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_CompanyNameTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_PhoneNumTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_WechatTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_EmailTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_AddressTextMeshProUGUI;

        [SerializeField]
        private Button m_CareerTreeButton;

        /// <summary>
        /// Overwrites any inspector-assigned references with lookups under this group's Transform;
        /// if a child path is missing, Find returns null and the following GetComponent call
        /// throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PersonHeadRawImage = Transform.Find("HeadIconRoot/HeadMask/PersonHead").GetComponent<RawImage>();
            m_PlayerNameTextMeshProUGUI = Transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
            m_JobNameTextMeshProUGUI = Transform.Find("NameContain/JobName").GetComponent<TextMeshProUGUI>();
            m_CompanyNameTextMeshProUGUI = Transform.Find("CompanyName").GetComponent<TextMeshProUGUI>();
            m_PhoneNumTextMeshProUGUI = Transform.Find("PhoneNum").GetComponent<TextMeshProUGUI>();
            m_WechatTextMeshProUGUI = Transform.Find("Wechat").GetComponent<TextMeshProUGUI>();
            m_EmailTextMeshProUGUI = Transform.Find("Email").GetComponent<TextMeshProUGUI>();
            m_AddressTextMeshProUGUI = Transform.Find("Address").GetComponent<TextMeshProUGUI>();
            m_CareerTreeButton = Transform.Find("CareerTree").GetComponent<Button>();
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

        public virtual void BindParent(ProfessionHidenPanel parent)
        {
            m_Parent = parent;
        }

        #region OnInit

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            RegistryUIMsg();
            // Clearing listeners first keeps a repeated OnInit from stacking handlers, so one
            // click opens one tip.
            m_CareerTreeButton.onClick.RemoveAllListeners();
            m_CareerTreeButton.onClick.AddListener(() => { CustomTipFactory.Show<LifeCareerTreeInfo>(null, null); });
        }


        /// <summary>
        /// async void, so callers cannot await the photo load or observe its exceptions.
        /// </summary>
        public async void RefreshPersonHeadRaw()
        {
            var personHeadRaw = await App.Make<PhotoHelper>().GetIDPhoto(EnumIDPhotoType.Professional);
            // The image may have been destroyed while the photo loaded; Unity's null check then
            // skips the assignment.
            if (m_PersonHeadRawImage != null)
            {
                m_PersonHeadRawImage.texture = personHeadRaw;
            }
        }

        /// <summary>
        /// Unlike the job-change handler, this reads CurrentJobData without a null check, so it
        /// needs a current job to exist.
        /// </summary>
        public void RefreshBusinessCard()
        {
            var careerPathData = SelfPlayer.CareerPathData;
            var jobData = careerPathData.CurrentJobData;
            m_PlayerNameTextMeshProUGUI.text = SelfPlayer.FullName;
            m_CompanyNameTextMeshProUGUI.text = jobData.CompanyName;
            m_JobNameTextMeshProUGUI.text = jobData.Name;
            // Each localized string is used as a format whose placeholder receives the card value.
            m_PhoneNumTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.PhoneNumFormat]"), careerPathData.BusinessCard.PhoneNumber);
            m_WechatTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.JuXinNumFormat]"), careerPathData.BusinessCard.JuXinNumber);
            m_EmailTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.EmailFormat]"), careerPathData.BusinessCard.MailAddress);
            // The card's stored Address is shown here, but a city change later replaces this line
            // with the location description.
            m_AddressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.AddressFormat]"), careerPathData.BusinessCard.Address);
        }

        private void RegistryUIMsg()
        {
            //注册当前工作变更事件
            var careerPathIDChange = string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, SelfPlayer.ID);
            // The handler ignores both arguments and re-reads SelfPlayer; with no current job, ?.
            // leaves the job text null.
            CustomHelper.LifeEventDispatcherRegiter(careerPathIDChange, (_, _) => 
            { m_JobNameTextMeshProUGUI.text = SelfPlayer.CareerPathData.CurrentJobData?.Name; }, true);

            var playerCurrentCityIDChange = string.Format(Constant.UIMsg.CurrentCityChangeFormat, SelfPlayer.ID);
            // This uses the same localized address format as RefreshBusinessCard, but fills it
            // from GetSpecificLocationDesc for the player.
            CustomHelper.LifeEventDispatcherRegiter(playerCurrentCityIDChange, (_, _) =>
            {
                m_AddressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS(
                    "[ProfessionPanel.BusinessCard.AddressFormat]"), CustomHelper.GetSpecificLocationDesc(SelfPlayer));
            }, true);
        }
        #endregion
    }
}
