/*
 * Drives a modal window where the player picks one class activity or one subject to restudy, then
 * applies that choice to the current player. OnInit loads the button sprites, fills the localized
 * texts and wires every button. OnOpen resets the selection and disables confirm, then Refresh
 * adapts the subject row to the player's school history. Each choice button calls ChangeChooseBg
 * to highlight itself and stores an activity and subject pair in shared fields, which the confirm
 * handler reads. InstallField fills the widget fields by hierarchy path, and every other method
 * depends on those fields being set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.U2D;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;

namespace HotFixUIForm.StudyCareerPanelNS
{
    /// <summary>
    /// UI group hosted by a StudyCareerPanel. Its selection state lives only in the activity and
    /// subject fields and is reset on every open.
    /// </summary>
    public class ClassActivityWindowUIGroup : Wingjoy.Framework.Runtime.HotFix.UI.UIGroupBase
    {		
		[SerializeField]
        private StudyCareerPanel m_Parent = default;
        [SerializeField]
        private Image m_ClassActivityWindowImage = default;
        [SerializeField]
        private Image m_ClassActivityWindowRootImage = default;
        [SerializeField]
        private TextMeshProUGUI m_ClassActivityTitleTextMeshProUGUI = default;
        [SerializeField]
        private Button m_ClassActivityConfirmButton = default;
        [SerializeField]
        private TextMeshProUGUI m_ConfirmLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_CloseActivityWindowButton = default;
        [SerializeField]
        private TextMeshProUGUI m_CancleLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_PlayButton = default;
        [SerializeField]
        private Image m_PlayImage = default;
        [SerializeField]
        private TextMeshProUGUI m_PlayLabelTextMeshProUGUI = default;
        [SerializeField]
        private TextMeshProUGUI m_PlayDescTextMeshProUGUI = default;
        [SerializeField]
        private Button m_ComunicateButton = default;
        [SerializeField]
        private Image m_ComunicateImage = default;
        [SerializeField]
        private TextMeshProUGUI m_ComunicateLabelTextMeshProUGUI = default;
        [SerializeField]
        private TextMeshProUGUI m_ComunicateDescTextMeshProUGUI = default;
        [SerializeField]
        private Button m_ExcerciseButton = default;
        [SerializeField]
        private Image m_ExcerciseImage = default;
        [SerializeField]
        private TextMeshProUGUI m_ExcerciseLabelTextMeshProUGUI = default;
        [SerializeField]
        private TextMeshProUGUI m_ExcerciseDescTextMeshProUGUI = default;
        [SerializeField]
        private TextMeshProUGUI m_ReStudyDescTextMeshProUGUI = default;
        [SerializeField]
        private TextMeshProUGUI m_ReStudyLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_ChineseSubjectButton = default;
        [SerializeField]
        private Image m_ChineseSubjectImage = default;
        [SerializeField]
        private TextMeshProUGUI m_ChineseSubjectLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_MathSubjectButton = default;
        [SerializeField]
        private Image m_MathSubjectImage = default;
        [SerializeField]
        private TextMeshProUGUI m_MathSubjectLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_EnglishSubjectButton = default;
        [SerializeField]
        private Image m_EnglishSubjectImage = default;
        [SerializeField]
        private TextMeshProUGUI m_EnglishSubjectLabelTextMeshProUGUI = default;
        [SerializeField]
        private Button m_SicenceSubjectButton = default;
        [SerializeField]
        private Image m_SicenceSubjectImage = default;
        [SerializeField]
        private TextMeshProUGUI m_SicenceSubjectLabelTextMeshProUGUI = default;
        /// <summary>
        /// Maps each selectable button's background Image to its kind: true for the three wide
        /// activity buttons, false for the four subject buttons. The flag picks the sprite pair and
        /// decides whether child 0 is recoloured as text or as an icon Image.
        /// </summary>
        Dictionary<Image, bool> _btnImages = null;
        /// <summary>
        /// Activity passed to StudyActivity on confirm. Each choice handler sets it, and OnOpen
        /// resets it to ClassCommunicate.
        /// </summary>
        SecondLife.API.EnumSchoolActivity activity;
        /// <summary>
        /// Subject passed on confirm. None means nothing is chosen yet, and confirm skips the study
        /// call while the value is None or All.
        /// </summary>
        SecondLife.API.EnumSubject subject = SecondLife.API.EnumSubject.None;
        /// <summary>
        /// Normal and selected backgrounds for the wide activity buttons, followed by the pair for
        /// the subject buttons. All four are loaded once in OnInit from the GeneralAtlas
        /// SpriteAtlas.
        /// </summary>
        Sprite _longButtonNormal;
        Sprite _longButtonSelect;
        Sprite _subjectButtonNormal;
        Sprite _subjectButtonSelect;

		public override void OnInit(object userData)
        {
            base.OnInit(userData);            
            SpriteAtlas atlas = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");
            _longButtonNormal = atlas.GetSprite("Img_ClassActivities_LongButton");
            _longButtonSelect = atlas.GetSprite("Img_ClassActivities_LongButtonSelect");
            _subjectButtonNormal = atlas.GetSprite("Img_ClassActivities_Subject");
            _subjectButtonSelect = atlas.GetSprite("Img_ClassActivities_SubjectSelect");
            // Dictionary.Add throws on a duplicate key, so the seven Image fields must reference
            // distinct components.
            _btnImages = new Dictionary<Image, bool>();
            _btnImages.Add(m_PlayImage, true);
            _btnImages.Add(m_ComunicateImage, true);
            _btnImages.Add(m_ExcerciseImage, true);
            _btnImages.Add(m_ChineseSubjectImage, false);
            _btnImages.Add(m_MathSubjectImage, false);
            _btnImages.Add(m_EnglishSubjectImage, false);
            _btnImages.Add(m_SicenceSubjectImage, false);
            m_ClassActivityTitleTextMeshProUGUI.text = Constant.LocStr.ClassActivity;
            m_PlayLabelTextMeshProUGUI.text = Constant.LocStr.PlayWith;
            // Descriptions come from localization keys through CoreMain.Loc.GS, while the short
            // labels come from Constant.LocStr.
            m_PlayDescTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.playEffect]");
            m_ComunicateLabelTextMeshProUGUI.text = Constant.LocStr.Communicate;
            m_ComunicateDescTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.comunicateEffect]");
            m_ExcerciseLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.bodyExacercise]");
            m_ExcerciseDescTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.bodyExacerciseEffect]");
            m_ReStudyLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.restudySubject]");
            m_ReStudyDescTextMeshProUGUI.text = CoreMain.Loc.GS("[ClassActivityWindowUIGroupLogic.restudySubjectEffect]");
            m_ChineseSubjectLabelTextMeshProUGUI.text = Constant.LocStr.Chinese;
            m_MathSubjectLabelTextMeshProUGUI.text = Constant.LocStr.Math;
            m_EnglishSubjectLabelTextMeshProUGUI.text = Constant.LocStr.English;
            m_SicenceSubjectLabelTextMeshProUGUI.text = Constant.LocStr.Science;
            m_ConfirmLabelTextMeshProUGUI.text = Constant.LocStr.OK;            
            // Clearing listeners before adding them keeps a repeated OnInit from stacking
            // duplicate handlers. Stacked handlers would run a choice twice per click, or apply
            // the study activity twice on confirm.
            m_PlayButton.onClick.RemoveAllListeners();
            m_PlayButton.AddListenerWithAudio(OnPlayBtnClick);
            m_ComunicateButton.onClick.RemoveAllListeners();
            m_ComunicateButton.AddListenerWithAudio(OnComunicateBtnClick);
            m_ExcerciseButton.onClick.RemoveAllListeners();
            m_ExcerciseButton.AddListenerWithAudio(OnExcerciseBtnClick);
            m_ChineseSubjectButton.onClick.RemoveAllListeners();
            m_ChineseSubjectButton.AddListenerWithAudio(OnChineseBtnClick);
            m_MathSubjectButton.onClick.RemoveAllListeners();
            m_MathSubjectButton.AddListenerWithAudio(OnMathBtnClick);
            m_EnglishSubjectButton.onClick.RemoveAllListeners();
            m_EnglishSubjectButton.AddListenerWithAudio(OnEnglishBtnClick);
            m_SicenceSubjectButton.onClick.RemoveAllListeners();
            m_SicenceSubjectButton.AddListenerWithAudio(OnSicenceBtnClick);
            m_CloseActivityWindowButton.onClick.RemoveAllListeners();
            // Cancel closes the window without touching the player.
            m_CloseActivityWindowButton.AddListenerWithAudio(() =>
            {
                Close(null, null);
            });
            m_ClassActivityConfirmButton.onClick.RemoveAllListeners();
            m_ClassActivityConfirmButton.AddListenerWithAudio(() =>
            {
                // The study call runs only for a concrete subject. Every choice handler sets a
                // subject other than None or All, so the guard passes after any click. With no
                // click the button stays non-interactable, because ChangeChooseBg is the only
                // place that enables it.
                if (subject != SecondLife.API.EnumSubject.None && subject != SecondLife.API.EnumSubject.All)
                {
                    // The order is fixed: apply the activity to the player, then fire the
                    // InvokeClassActivity behavior, then raise RefreshMainPanelInfo so the main
                    // panel shows the updated state.
                    LifePlayer.SelfPlayer.StudyActivity(activity, subject);
                    SecondLife.Data.Life.CurrentLife.TriggerBehavior("InvokeClassActivity", null, false);
                    CustomHelper.LifeEventDispatcherRaiseEvent("RefreshMainPanelInfo", null, null);
                }
                // Close runs on both paths, so confirming without a valid subject simply dismisses
                // the window.
                Close(null, null);
            });
        }
		
		/// <summary>
		/// Runs each time the window is shown. ClearTag restores every button to its normal look,
		/// and the state fields return to no subject. Confirm therefore stays disabled until the
		/// player picks something.
		/// </summary>
		public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ClearTag();
            subject = SecondLife.API.EnumSubject.None;
            activity = SecondLife.API.EnumSchoolActivity.ClassCommunicate;
            m_ClassActivityConfirmButton.interactable = false;
            Refresh();
        }

        /// <summary>
        /// Wide activity handler: it highlights its own button and pairs its activity with Chinese,
        /// a subject value that satisfies the confirm guard. The communicate and exercise handlers
        /// below follow the same pattern.
        /// </summary>
        void OnPlayBtnClick()
        {
            ChangeChooseBg(m_PlayImage);
            subject = SecondLife.API.EnumSubject.Chinese;
            activity = SecondLife.API.EnumSchoolActivity.ClassContact;
        }

        void OnComunicateBtnClick()
        {
            ChangeChooseBg(m_ComunicateImage);
            subject = SecondLife.API.EnumSubject.Chinese;
            activity = SecondLife.API.EnumSchoolActivity.ClassCommunicate;
        }

        void OnExcerciseBtnClick()
        {
            ChangeChooseBg(m_ExcerciseImage);
            subject = SecondLife.API.EnumSubject.Chinese;
            activity = SecondLife.API.EnumSchoolActivity.ClassWifit;
        }

        /// <summary>
        /// Subject handler: it highlights its button and pairs its subject with the Study activity.
        /// The math, English and science handlers do the same with their own subject.
        /// </summary>
        void OnChineseBtnClick()
        {
            ChangeChooseBg(m_ChineseSubjectImage);
            subject = SecondLife.API.EnumSubject.Chinese;
            activity = SecondLife.API.EnumSchoolActivity.Study;
        }

        void OnMathBtnClick()
        {
            ChangeChooseBg(m_MathSubjectImage);
            subject = SecondLife.API.EnumSubject.Math;
            activity = SecondLife.API.EnumSchoolActivity.Study;
        }

        void OnEnglishBtnClick()
        {
            ChangeChooseBg(m_EnglishSubjectImage);
            subject = SecondLife.API.EnumSubject.English;
            activity = SecondLife.API.EnumSchoolActivity.Study;

        }

        void OnSicenceBtnClick()
        {
            ChangeChooseBg(m_SicenceSubjectImage);
            subject = SecondLife.API.EnumSubject.Science;
            activity = SecondLife.API.EnumSchoolActivity.Study;
        }

        /// <summary>
        /// Adapts the fourth subject button and the whole subject row to SchoolHistory.Count. A
        /// count of 2 or 3 renames the fourth button to Comprehensive and swaps its icon. A count
        /// of 1 restores the Science label but keeps whatever icon was last set. A count of 0 or
        /// above 4 changes neither the label nor the icon.
        /// </summary>
        void Refresh()
        {
            if (LifePlayer.SelfPlayer.SchoolHistory.Count == 2 || LifePlayer.SelfPlayer.SchoolHistory.Count == 3)
            {
                m_SicenceSubjectLabelTextMeshProUGUI.text = Constant.LocStr.Comprehensive;
                // Requires a child named Icon that carries an Image. Transform.Find returns null
                // otherwise, and this line then throws.
                m_SicenceSubjectImage.transform.Find("Icon").GetComponent<Image>().sprite = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas").GetSprite("Img_occupation_student_Comprehensive");
            }
            else if (LifePlayer.SelfPlayer.SchoolHistory.Count == 1)
            {
                m_SicenceSubjectLabelTextMeshProUGUI.text = Constant.LocStr.Science;
            }
             
            // With exactly 4 history entries all four subject buttons are disabled, so only the
            // wide activities can be chosen. Any other count enables them.
            m_ChineseSubjectButton.interactable = LifePlayer.SelfPlayer.SchoolHistory.Count != 4;
            m_MathSubjectButton.interactable = LifePlayer.SelfPlayer.SchoolHistory.Count != 4;
            m_EnglishSubjectButton.interactable = LifePlayer.SelfPlayer.SchoolHistory.Count != 4;
            m_SicenceSubjectButton.interactable = LifePlayer.SelfPlayer.SchoolHistory.Count != 4;
        }

        /// <summary>
        /// Highlights the chosen button and resets the others in one pass over _btnImages. It also
        /// enables confirm, and it is the only method that does, so every choice must go through
        /// here.
        /// </summary>
        void ChangeChooseBg(Image image)
        {
            m_ClassActivityConfirmButton.interactable = true;
            // The highlight colour is taken from the restudy description text, so restyling that
            // text in the prefab also changes the highlight.
            var textColor = m_ReStudyDescTextMeshProUGUI.color;
            foreach (var item in _btnImages)
            {
                if (image == item.Key)
                {
                    // Assumes each button has at least two children. Child 1 holds text on every
                    // button, while child 0 holds text on wide buttons and an icon Image on
                    // subject buttons. If a component is missing, GetComponent returns null and
                    // this line throws.
                    item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = textColor;  
                    if (item.Value)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = textColor;
                    }
                    else{
                        item.Key.transform.GetChild(0).GetComponent<Image>().color = textColor;
                    }
                    // Example: selecting Math gives it _subjectButtonSelect. Play, Comunicate and
                    // Excercise get _longButtonNormal, and the other three subjects get
                    // _subjectButtonNormal.
                    item.Key.sprite = item.Value?_longButtonSelect:_subjectButtonSelect;
                }
                else
                {
                    item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
                    if (item.Value)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                    }
                    else{
                        item.Key.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                    }
                    // Unselected backgrounds are also tinted white, which clears any tint left on
                    // the root Image.
                    item.Key.color = Color.white;
                    item.Key.sprite = item.Value?_longButtonNormal:_subjectButtonNormal;
                }
            }       
        }

        /// <summary>
        /// Performs the same reset as the unselected branch of ChangeChooseBg. Unlike that branch,
        /// it leaves the background Image's own colour and the confirm button unchanged.
        /// </summary>
        void ClearTag()
        {
            foreach (var item in _btnImages)
            {
                item.Key.sprite = item.Value?_longButtonNormal:_subjectButtonNormal;
                item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
                if (item.Value)
                {
                    item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                }
                else
                {
                    item.Key.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                }
            } 
        }
            

        /// <summary>
        /// Binds each widget field by path under this group's Transform. Transform.Find returns
        /// null for a missing path, so renaming or moving a prefab node makes the matching
        /// GetComponent call throw.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ClassActivityWindowImage = Transform.GetComponent<Image>();
            m_ClassActivityWindowRootImage = Transform.Find("ClassActivityWindowRoot").GetComponent<Image>();
            m_ClassActivityTitleTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/titleBg/ClassActivityTitle").GetComponent<TextMeshProUGUI>();
            m_ClassActivityConfirmButton = Transform.Find("ClassActivityWindowRoot/ClassActivityConfirm").GetComponent<Button>();
            m_ConfirmLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/ClassActivityConfirm/ConfirmLabel").GetComponent<TextMeshProUGUI>();
            m_CloseActivityWindowButton = Transform.Find("ClassActivityWindowRoot/CloseActivityWindow").GetComponent<Button>();
            m_CancleLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/CloseActivityWindow/CancleLabel").GetComponent<TextMeshProUGUI>();
            m_PlayButton = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Play").GetComponent<Button>();
            // The Button and the background Image share one node. The Image is the key used in
            // _btnImages and is the component that ChangeChooseBg restyles.
            m_PlayImage = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Play").GetComponent<Image>();
            m_PlayLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Play/PlayLabel").GetComponent<TextMeshProUGUI>();
            m_PlayDescTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Play/PlayDesc").GetComponent<TextMeshProUGUI>();
            m_ComunicateButton = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Comunicate").GetComponent<Button>();
            m_ComunicateImage = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Comunicate").GetComponent<Image>();
            m_ComunicateLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Comunicate/ComunicateLabel").GetComponent<TextMeshProUGUI>();
            m_ComunicateDescTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Comunicate/ComunicateDesc").GetComponent<TextMeshProUGUI>();
            m_ExcerciseButton = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Excercise").GetComponent<Button>();
            m_ExcerciseImage = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Excercise").GetComponent<Image>();
            m_ExcerciseLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Excercise/ExcerciseLabel").GetComponent<TextMeshProUGUI>();
            m_ExcerciseDescTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/ActivityRoot/Excercise/ExcerciseDesc").GetComponent<TextMeshProUGUI>();
            // ChangeChooseBg reads its highlight colour from this description text, so it must
            // resolve before any choice is clicked.
            m_ReStudyDescTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/ReStudyDesc").GetComponent<TextMeshProUGUI>();
            m_ReStudyLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/ReStudyBg/ReStudyLabel").GetComponent<TextMeshProUGUI>();
            m_ChineseSubjectButton = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/ChineseSubject").GetComponent<Button>();
            m_ChineseSubjectImage = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/ChineseSubject").GetComponent<Image>();
            m_ChineseSubjectLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/ChineseSubject/ChineseSubjectLabel").GetComponent<TextMeshProUGUI>();  
            m_MathSubjectButton = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/MathSubject").GetComponent<Button>();
            m_MathSubjectImage = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/MathSubject").GetComponent<Image>();
            m_MathSubjectLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/MathSubject/MathSubjectLabel").GetComponent<TextMeshProUGUI>();
            m_EnglishSubjectButton = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/EnglishSubject").GetComponent<Button>();
            m_EnglishSubjectImage = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/EnglishSubject").GetComponent<Image>();
            m_EnglishSubjectLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/EnglishSubject/EnglishSubjectLabel").GetComponent<TextMeshProUGUI>();
            m_SicenceSubjectButton = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/SicenceSubject").GetComponent<Button>();
            m_SicenceSubjectImage = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/SicenceSubject").GetComponent<Image>();
            m_SicenceSubjectLabelTextMeshProUGUI = Transform.Find("ClassActivityWindowRoot/MidRoot/midBg/SicenceSubject/SicenceSubjectLabel").GetComponent<TextMeshProUGUI>();
        }

		/// <summary>
		/// The four sub-group hooks only forward to the base class and add no work of their own.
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

		/// <summary>
		/// Stores the owning StudyCareerPanel in m_Parent, replacing any value assigned in the
		/// inspector.
		/// </summary>
		public virtual void BindParent(StudyCareerPanel parent)
        {
            m_Parent = parent;
        }
    }
}
