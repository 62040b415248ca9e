/*
 * Fills the profession panel's business card with the player's ID photo, full name, current
 * company and job title, fixed contact strings placed into localized templates, and a location
 * description. A caller must invoke RefreshBusinessCard to fill the whole card. Listeners
 * registered in OnInit then keep the photo, the job title and the address up to date when the
 * player model, current job or current city changes. Each event name is built from the player's
 * ID, so only changes to the local player update the card.
 */
using System;
using Cysharp.Threading.Tasks;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.ProfessionPanelNS
{
    public class BusinessCardUIGroup : UIGroupBase
    {
        [SerializeField]
        private ProfessionPanel m_Parent;
        
        [SerializeField]
        private RawImage m_PersonHeadRawImage;
        
        [SerializeField]
        private TextMeshProUGUI m_CompanyNameTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_PlayerNameTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_JobNameTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_PhoneNumTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_WechatTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_EmailTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_AddressTextMeshProUGUI;

        public override void InstallField()
        {
            base.InstallField();

            this.m_PersonHeadRawImage = Transform.Find("HeadIconRoot/HeadMask/PersonHead").GetComponent<RawImage>();
            
            this.m_CompanyNameTextMeshProUGUI = Transform.Find("CompanyName").GetComponent<TextMeshProUGUI>();
            
            this.m_PlayerNameTextMeshProUGUI = Transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
            
            this.m_JobNameTextMeshProUGUI = Transform.Find("JobName").GetComponent<TextMeshProUGUI>();
            
            this.m_PhoneNumTextMeshProUGUI = Transform.Find("PhoneNum").GetComponent<TextMeshProUGUI>();
            
            this.m_WechatTextMeshProUGUI = Transform.Find("Wechat").GetComponent<TextMeshProUGUI>();
            
            this.m_EmailTextMeshProUGUI = Transform.Find("Email").GetComponent<TextMeshProUGUI>();
            
            this.m_AddressTextMeshProUGUI = Transform.Find("Address").GetComponent<TextMeshProUGUI>();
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
        
        public virtual void BindParent(ProfessionPanel parent)
        {
            this.m_Parent = parent;
        }
        

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Registered once at initialization rather than on open, so the card keeps updating
            // while it is closed.
            RegistryUIMsg();
        }
        
       /// <summary>
       /// Async void, so callers neither wait for it nor see its failures. The text fields are
       /// filled before the photo arrives.
       /// </summary>
       private async void RefreshPersonHeadRaw()
        {
            PhotoHelper photoHelper = App.Make<PhotoHelper>();
            var headPhoto = await photoHelper.GetIDPhoto(EnumIDPhotoType.ProfessionBusinessCard);
            // The group may have been destroyed while the photo loaded. Unity's null comparison
            // reports a destroyed object as null, which skips the assignment.
            if (m_PersonHeadRawImage!=null)
            {
                m_PersonHeadRawImage.texture = headPhoto;
            }
        }

        public void RefreshBusinessCard()
        {
            RefreshPersonHeadRaw();
            // Read without a null check, so the player is expected to hold a current job whenever
            // the card is refreshed.
            LifePlayer.JobData jobData = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData;
            m_PlayerNameTextMeshProUGUI.text = LifePlayer.SelfPlayer.FullName;
            m_CompanyNameTextMeshProUGUI.text = jobData.CompanyName;
            m_JobNameTextMeshProUGUI.text = jobData.Name;
            // Each contact line places a fixed literal string into its localized format string.
            m_PhoneNumTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.PhoneNumFormat]"),"10000000000");
            m_WechatTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.JuXinNumFormat]"),"example_contact");
            m_EmailTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.EmailFormat]"),"contact@mail.example");
            // The address comes from the player's specific location description. The same
            // formatting is repeated in the city-change handler.
            m_AddressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.AddressFormat]"),CustomHelper.GetSpecificLocationDesc(LifePlayer.SelfPlayer));
        }
        
        private void RegistryUIMsg()
        {
            // 注册头像刷新事件
            App.Make<IEventDispatcher>().AddListener(Constant.UIMsg.RefreshPlayerModelEnd, delegate(object sender, EventArgs args)
            {
                RefreshPersonHeadRaw();
            });
            
            // 职业刷新事件
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat,
                    LifePlayer.SelfPlayer.ID), delegate(object sender, EventArgs args)
                {
                    // Only the job title is refreshed here. The company name keeps its value from
                    // the last RefreshBusinessCard, and a missing job leaves the label null.
                    m_JobNameTextMeshProUGUI.text = LifePlayer.SelfPlayer.CareerPathData.CurrentJobData?.Name;
                }, true);
            
            //地址变化
            CustomHelper.LifeEventDispatcherRegiter(
                string.Format(Constant.UIMsg.CurrentCityChangeFormat,
                    LifePlayer.SelfPlayer.ID), delegate(object sender, EventArgs args)
                {
                    m_AddressTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ProfessionPanel.BusinessCard.AddressFormat]"),CustomHelper.GetSpecificLocationDesc(LifePlayer.SelfPlayer));
                }, true);
        }
    }
}
