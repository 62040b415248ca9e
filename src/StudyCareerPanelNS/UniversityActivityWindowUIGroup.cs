/*
 * Drives the university activity picker in the study career panel, where the player chooses one
 * action: rest, a social activity, exercise, one of three course subjects, or an extra activity
 * drawn at random. InstallField looks up the serialized UI references by hierarchy path, and
 * OnInit then loads the button sprites, fills in the localized labels and binds every button.
 * OnOpen draws the extra activity, clears all highlights and disables confirm. Each choice button
 * stores a subject and activity pair in shared fields and highlights itself. Confirm then either
 * applies the study action or shows the extra activity's dialog and rewards, and closes the
 * window.
 */
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using EnumSchoolActivity = SecondLife.API.EnumSchoolActivity;
using CatLib;
using static Wingjoy.Framework.Runtime.CoreMain;


namespace HotFixUIForm.StudyCareerPanelNS
{

    /// <summary>
    /// 自动生成的代码
    /// </summary>
    public partial class UniversityActivityWindowUIGroup : UIGroupBase
    {
        #region Install Serialized Fields
        #pragma warning disable 0169

        /// <summary>
        /// Owning panel, set only through BindParent; nothing else in this class reads it.
        /// </summary>
        [SerializeField]
        private StudyCareerPanel m_Parent;

        [SerializeField]
        private Image m_UniversityActivityWindowImage;

        [SerializeField]
        private Image m_UniversityActivityWindowRootImage;

        [SerializeField]
        private TextMeshProUGUI m_ReStudyDescTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_ReStudyLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_OthersStudyLabelTextMeshProUGUI;

        [SerializeField]
        private Button m_MajorSubjectButton;

        [SerializeField]
        private Image m_MajorSubjectImage;

        [SerializeField]
        private TextMeshProUGUI m_MajorSubjectLabelTextMeshProUGUI;

        [SerializeField]
        private Button m_ElectiveCourseSubjectButton;

        [SerializeField]
        private Image m_ElectiveCourseSubjectImage;

        [SerializeField]
        private TextMeshProUGUI m_ElectiveCourseSubjectLabelTextMeshProUGUI;

        [SerializeField]
        private Button m_GeneralKnowledgeSubjectButton;

        [SerializeField]
        private Image m_GeneralKnowledgeSubjectImage;

        [SerializeField]
        private TextMeshProUGUI m_GeneralKnowledgeSubjectLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_ClassActivityTitleTextMeshProUGUI;

        [SerializeField]
        private Button m_RestButton;

        [SerializeField]
        private Image m_RestImage;

        [SerializeField]
        private TextMeshProUGUI m_RestLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_RestDescTextMeshProUGUI;

        [SerializeField]
        private Button m_CommunityActivitiesButton;

        [SerializeField]
        private Image m_CommunityActivitiesImage;

        [SerializeField]
        private TextMeshProUGUI m_CommunityLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_CommunityDescTextMeshProUGUI;

        [SerializeField]
        private Button m_UniversityExcerciseButton;

        [SerializeField]
        private Image m_UniversityExcerciseImage;

        [SerializeField]
        private TextMeshProUGUI m_UniversityExcerciseLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_UniversityExcerciseDescTextMeshProUGUI;

        /// <summary>
        /// Container for the randomly drawn extra-activity button.
        /// </summary>
        [SerializeField]
        private RectTransform m_OtherrootRectTransform;

        [SerializeField]
        private Button m_OtherSubjectButton;

        [SerializeField]
        private Image m_OtherSubjectImage;

        [SerializeField]
        private TextMeshProUGUI m_OtherLabelTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_OtherDseTextMeshProUGUI;

        [SerializeField]
        private Button m_UniversityActivityConfirmButton;

        [SerializeField]
        private TextMeshProUGUI m_UniversityConfirmLabelTextMeshProUGUI;

        [SerializeField]
        private Button m_UniversityActivityCancleButton;

        [SerializeField]
        private TextMeshProUGUI m_UniversityCancleLabelTextMeshProUGUI;


        #pragma warning restore 0169
        #endregion

        #region Install Serialized Field
        /// <summary>
        /// Resolves every reference relative to this group's Transform, so renaming or moving a
        /// node in the prefab makes that Find return null and the GetComponent call after it throw.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // The window's own background is on the root object, not on a child.
            m_UniversityActivityWindowImage = Transform.GetComponent<Image>();
            m_UniversityActivityWindowRootImage = Transform.Find("UniversityActivityWindowRoot").GetComponent<Image>();
            m_ReStudyDescTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/ReStudyDesc").GetComponent<TextMeshProUGUI>();
            m_ReStudyLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/ReStudyBg/ReStudyLabel").GetComponent<TextMeshProUGUI>();
            m_OthersStudyLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/OtherStudyBg/OthersStudyLabel").GetComponent<TextMeshProUGUI>();
            // A button and its background Image share one GameObject, so each is fetched from the
            // same path; the Image is what ChangeChooseBg and ClearTag restyle.
            m_MajorSubjectButton = Transform.Find("UniversityActivityWindowRoot/midBg/MajorSubject").GetComponent<Button>();
            m_MajorSubjectImage = Transform.Find("UniversityActivityWindowRoot/midBg/MajorSubject").GetComponent<Image>();
            m_MajorSubjectLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/MajorSubject/MajorSubjectLabel").GetComponent<TextMeshProUGUI>();
            m_ElectiveCourseSubjectButton = Transform.Find("UniversityActivityWindowRoot/midBg/ElectiveCourseSubject").GetComponent<Button>();
            m_ElectiveCourseSubjectImage = Transform.Find("UniversityActivityWindowRoot/midBg/ElectiveCourseSubject").GetComponent<Image>();
            m_ElectiveCourseSubjectLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/ElectiveCourseSubject/ElectiveCourseSubjectLabel").GetComponent<TextMeshProUGUI>();
            m_GeneralKnowledgeSubjectButton = Transform.Find("UniversityActivityWindowRoot/midBg/GeneralKnowledgeSubject").GetComponent<Button>();
            m_GeneralKnowledgeSubjectImage = Transform.Find("UniversityActivityWindowRoot/midBg/GeneralKnowledgeSubject").GetComponent<Image>();
            m_GeneralKnowledgeSubjectLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/midBg/GeneralKnowledgeSubject/GeneralKnowledgeSubjectLabel").GetComponent<TextMeshProUGUI>();
            m_ClassActivityTitleTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/titleBg/ClassActivityTitle").GetComponent<TextMeshProUGUI>();
            m_RestButton = Transform.Find("UniversityActivityWindowRoot/Rest").GetComponent<Button>();
            m_RestImage = Transform.Find("UniversityActivityWindowRoot/Rest").GetComponent<Image>();
            m_RestLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/Rest/RestLabel").GetComponent<TextMeshProUGUI>();
            m_RestDescTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/Rest/RestDesc").GetComponent<TextMeshProUGUI>();
            m_CommunityActivitiesButton = Transform.Find("UniversityActivityWindowRoot/CommunityActivities").GetComponent<Button>();
            m_CommunityActivitiesImage = Transform.Find("UniversityActivityWindowRoot/CommunityActivities").GetComponent<Image>();
            m_CommunityLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/CommunityActivities/CommunityLabel").GetComponent<TextMeshProUGUI>();
            m_CommunityDescTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/CommunityActivities/CommunityDesc").GetComponent<TextMeshProUGUI>();
            m_UniversityExcerciseButton = Transform.Find("UniversityActivityWindowRoot/UniversityExcercise").GetComponent<Button>();
            m_UniversityExcerciseImage = Transform.Find("UniversityActivityWindowRoot/UniversityExcercise").GetComponent<Image>();
            m_UniversityExcerciseLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/UniversityExcercise/UniversityExcerciseLabel").GetComponent<TextMeshProUGUI>();
            m_UniversityExcerciseDescTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/UniversityExcercise/UniversityExcerciseDesc").GetComponent<TextMeshProUGUI>();
            m_OtherrootRectTransform = Transform.Find("UniversityActivityWindowRoot/Otherroot").GetComponent<RectTransform>();
            m_OtherSubjectButton = Transform.Find("UniversityActivityWindowRoot/Otherroot/OtherSubject").GetComponent<Button>();
            m_OtherSubjectImage = Transform.Find("UniversityActivityWindowRoot/Otherroot/OtherSubject").GetComponent<Image>();
            m_OtherLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/Otherroot/OtherSubject/OtherLabel").GetComponent<TextMeshProUGUI>();
            m_OtherDseTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/Otherroot/OtherSubject/OtherDse").GetComponent<TextMeshProUGUI>();
            m_UniversityActivityConfirmButton = Transform.Find("UniversityActivityWindowRoot/UniversityActivityConfirm").GetComponent<Button>();
            m_UniversityConfirmLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/UniversityActivityConfirm/UniversityConfirmLabel").GetComponent<TextMeshProUGUI>();
            m_UniversityActivityCancleButton = Transform.Find("UniversityActivityWindowRoot/UniversityActivityCancle").GetComponent<Button>();
            m_UniversityCancleLabelTextMeshProUGUI = Transform.Find("UniversityActivityWindowRoot/UniversityActivityCancle/UniversityCancleLabel").GetComponent<TextMeshProUGUI>();
        }
        #endregion

        /// <summary>
        /// These lifecycle overrides only forward to the base class and add no behavior of their
        /// own.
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
        /// 绑定父亲：StudyCareerPanel
        /// </summary>
        public virtual void BindParent(StudyCareerPanel parent)
        {
            // Stores the parent reference; the caller supplies it after construction.
            m_Parent = parent;
        }

        /// <summary>固定随机数。</summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
    }
}




namespace HotFixUIForm.StudyCareerPanelNS
{
    /// <summary>
    /// 大学活动界面
    /// </summary>
    public partial class UniversityActivityWindowUIGroup
    {
        /// <summary>
        /// Maps each choice button's background Image to a style kind: 0 for the long rest, social
        /// and exercise buttons, 1 for the three subject buttons, and 2 for the extra-activity
        /// button. The kind picks the sprite pair and decides whether child 0 is text or an Image.
        /// </summary>
        private Dictionary<Image, int> _btnImages;
        /// <summary>
        /// 设置活动类别
        /// </summary>
        private EnumSchoolActivity activity;
        /// <summary>
        /// 设置科目
        /// </summary>
        private EnumSubject subject;
        /// <summary>
        /// 长按钮亮起图片
        /// </summary>
        private Sprite _longButtonNormal;
        /// <summary>
        /// 长按钮暗淡图片
        /// </summary>
        private Sprite _longButtonSelect;
        /// <summary>
        /// 其它按钮选中图片
        /// </summary>
        private Sprite _OtherButtonSelect;
        /// <summary>
        /// 其它按钮未选中图片
        /// </summary>
        private Sprite _OtherButtonNormal;
        /// <summary>
        /// 科目按钮亮起图片
        /// </summary>
        private Sprite _subjectButtonNormal;
        /// <summary>
        /// 科目按钮暗淡图片
        /// </summary>
        private Sprite _subjectButtonSelect;

        /// <summary>
        /// Cached in OnInit and read in OnOpen to list the extra activities.
        /// </summary>
        UniversityDatabase universityDatabase;

        /// <summary>
        /// Runs once for the group and reads the Image and label fields that InstallField fills, so
        /// it depends on those lookups having succeeded.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            universityDatabase = DatabaseSet.GetDatabase<UniversityDatabase>();

            //全局图片数据
            var AtlasAsset = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("GeneralAtlas");
            // The Normal sprite of each pair is applied to unselected buttons and the Select
            // sprite to the chosen one, whatever the summaries on the fields say.
            _longButtonNormal = AtlasAsset.GetSprite("Img_ClassActivities_LongButton");
            _longButtonSelect = AtlasAsset.GetSprite("Img_ClassActivities_LongButtonSelect");
            
            _subjectButtonNormal = AtlasAsset.GetSprite("Img_ClassActivities_Subject");
            _subjectButtonSelect = AtlasAsset.GetSprite("Img_ClassActivities_SubjectSelect");

            _OtherButtonNormal = AtlasAsset.GetSprite("UniversityActivities_RestActivities");
            _OtherButtonSelect = AtlasAsset.GetSprite("UniversityActivities_RestActivities2");

            // Dictionary.Add throws on a duplicate key, so every button must have its own distinct
            // Image.
            _btnImages = new Dictionary<Image, int>();
            _btnImages.Add(m_RestImage, 0);
            _btnImages.Add(m_CommunityActivitiesImage, 0);
            _btnImages.Add(m_UniversityExcerciseImage, 0);
            _btnImages.Add(m_OtherSubjectImage, 2);

            _btnImages.Add(m_MajorSubjectImage, 1);
            _btnImages.Add(m_ElectiveCourseSubjectImage, 1);
            _btnImages.Add(m_GeneralKnowledgeSubjectImage, 1);
            
            // Labels are localized once here; only the extra-activity name and description change
            // per open, in OnOpen.
            this.m_ClassActivityTitleTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityTitle]");
            this.m_RestLabelTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityRest]");
            this.m_RestDescTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityRestDes]");
            this.m_CommunityLabelTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityAssociation]");
            this.m_CommunityDescTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityAssociationDes]");
            this.m_UniversityExcerciseLabelTextMeshProUGUI.text = Loc.GS("[ClassActivityWindowUIGroupLogic.bodyExacercise]");
            this.m_UniversityExcerciseDescTextMeshProUGUI.text = Loc.GS("[ClassActivityWindowUIGroupLogic.bodyExacerciseEffect]");

            this.m_MajorSubjectLabelTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityTitleMain]");
            this.m_ElectiveCourseSubjectLabelTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityTitleChoose]");
            this.m_GeneralKnowledgeSubjectLabelTextMeshProUGUI.text = Loc.GS("[UniversityActivity.UniversityTitleNormal]");

            this.m_UniversityConfirmLabelTextMeshProUGUI.text = Constant.LocStr.OK;


            #region 点击事件绑定
            // Clearing the onClick listeners before binding keeps one handler per button if this
            // setup runs again.
            m_RestButton.onClick.RemoveAllListeners();
            m_RestButton.AddListenerWithAudio(OnRestBtnClick);
            m_CommunityActivitiesButton.onClick.RemoveAllListeners();
            m_CommunityActivitiesButton.AddListenerWithAudio(OnCommunityBtnClick);
            m_UniversityExcerciseButton.onClick.RemoveAllListeners();
            m_UniversityExcerciseButton.AddListenerWithAudio(OnExcerciseBtnClick);

            m_MajorSubjectButton.onClick.RemoveAllListeners();
            m_MajorSubjectButton.AddListenerWithAudio(OnMajorSubjectBtnClick);
            m_ElectiveCourseSubjectButton.onClick.RemoveAllListeners();
            m_ElectiveCourseSubjectButton.AddListenerWithAudio(OnElectiveCourseBtnClick);
            m_GeneralKnowledgeSubjectButton.onClick.RemoveAllListeners();
            m_GeneralKnowledgeSubjectButton.AddListenerWithAudio(OnGeneralKnowledgeBtnClick);

            m_OtherSubjectButton.onClick.RemoveAllListeners();
            m_OtherSubjectButton.AddListenerWithAudio(OnOtherSubjectBtnClick);

            m_UniversityActivityCancleButton.onClick.RemoveAllListeners();
            // Cancel closes the window and leaves the selection fields and game state unchanged.
            m_UniversityActivityCancleButton.AddListenerWithAudio(()=> { Close(null, null); });

            m_UniversityActivityConfirmButton.onClick.RemoveAllListeners();
            // Confirm is interactable only after a choice button has called ChangeChooseBg, so
            // subject and activity always hold a chosen pair here.
            m_UniversityActivityConfirmButton.AddListenerWithAudio(() =>
            {
                // Handles rest, social and exercise, which set AllSubjects, and the three course
                // buttons; the extra-activity button sets None and skips this branch.
                if (subject != EnumSubject.None && subject != EnumSubject.All)
                {
                    LifePlayer.SelfPlayer.StudyActivity(activity, subject);
                    Life.CurrentLife.TriggerBehavior("InvokeClassActivity");
                }

                // Handles only the extra-activity choice. It uses activityData as drawn in the
                // latest OnOpen.
                if (subject == EnumSubject.None && activity == EnumSchoolActivity.Activity)
                {
                    // The description is found by activity name. A non-empty list gives a random
                    // line, an empty list gives the joined text plus the name, and a missing key
                    // gives the done text plus the name.
                    string descText = string.Empty;
                    //获取描述
                    if (DatabaseSet.GetDatabase<DescriptionDatabase>().CareerDescConfig.StudyDescription.UniversityActivityDescriptions
                        .TryGetValue(activityData.Name, out List<string> list))
                    {
                        if (list.Count> 0)
                        {
                            descText = list.GetRandomElement();
                        }
                        else{
                            descText = Loc.GS("[UniversityActivity.UniversityJoined]")+ activityData.Name;
                        }
                    }
                    else
                    {
                        descText = Loc.GS("[UniversityActivity.UniversityDone]") + activityData.Name;
                    }
                    
                    // Shows the result as an NPC-style event dialog with the school sound effect.
                    DialogFactory.Dialog(EnumDialogType.Event, EnumDialogStyle.NPC)
                        .SetTitle((Loc.GS("[School.OtherAc]")))
                        .AddText(descText).Show(EnumDialogPriorityType.NPCEvent, null, EnumSfxAudio.School);

                    // Applies the drawn activity's reward data, then fires the same behavior
                    // trigger as the study branch.
                    App.Make<Influence>().GetResult(activityData.ActivityRewards);
                    Life.CurrentLife.TriggerBehavior("InvokeClassActivity");
                }
                // Both branches end here, raising the main-panel refresh event before the window
                // closes.
                CustomHelper.LifeEventDispatcherRaiseEvent("RefreshMainPanelInfo");
                Close(null, null);
            });



            #endregion
        }

        /// <summary>
        /// The extra activity offered in the current opening, replaced on every OnOpen.
        /// </summary>
        UniversityActivity activityData;
        /// <summary>
        /// Resets the window for a new choice each time it opens, so earlier selections never carry
        /// over.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Lists all configured university activities as the pool for the extra-activity
            // button.
            var activityDatas = universityDatabase.UniversitiesActivityCollection.TypedValues<UniversityActivity>();

            // Draws the index from the fixed random service, then shows the drawn activity's name
            // and description on the extra-activity button.
            activityData = activityDatas[FixedRandom.Range(0, activityDatas.Count - 1)];
            this.m_OtherLabelTextMeshProUGUI.text = activityData.Name;
            this.m_OtherDseTextMeshProUGUI.text = activityData.Description;
            // Returns every button to its unselected sprite and white text before a new choice is
            // made.
            ClearTag();
            // None with Class matches neither confirm branch; since confirm is also disabled,
            // nothing can be submitted until a button is clicked.
            subject = EnumSubject.None;
            activity = EnumSchoolActivity.Class;
            m_UniversityActivityConfirmButton.interactable = false;
            Refresh();

        }

        /// <summary>
        /// 点击休息事件
        /// </summary>
        private void OnRestBtnClick()
        {
            // Each click handler highlights its own button, which also enables confirm, and
            // records the pair that the confirm handler checks. Rest, social and exercise all use
            // AllSubjects and differ only in activity.
            ChangeChooseBg(m_RestImage);
            subject = EnumSubject.AllSubjects;
            activity = EnumSchoolActivity.Rest;
        }

        private void OnCommunityBtnClick()
        {
            ChangeChooseBg(m_CommunityActivitiesImage);
            subject = EnumSubject.AllSubjects;
            activity = EnumSchoolActivity.SocialActivity;
        }

        private void OnExcerciseBtnClick()
        {
            ChangeChooseBg(m_UniversityExcerciseImage);
            subject = EnumSubject.AllSubjects;
            activity = EnumSchoolActivity.PhysicalExercise;
        }

        /// <summary>
        /// The three course buttons all use Course and differ only in subject, which the confirm
        /// handler passes on to StudyActivity.
        /// </summary>
        private void OnMajorSubjectBtnClick()
        {
            ChangeChooseBg(m_MajorSubjectImage);
            subject = EnumSubject.Major;
            activity = EnumSchoolActivity.Course;
        }

        private void OnElectiveCourseBtnClick()
        {
            ChangeChooseBg(m_ElectiveCourseSubjectImage);
            subject = EnumSubject.Elective;
            activity = EnumSchoolActivity.Course;
        }

        private void OnGeneralKnowledgeBtnClick()
        {
            ChangeChooseBg(m_GeneralKnowledgeSubjectImage);
            subject = EnumSubject.General;
            activity = EnumSchoolActivity.Course;
        }

        /// <summary>
        /// Setting None routes confirm to the dialog-and-reward branch rather than StudyActivity.
        /// </summary>
        private void OnOtherSubjectBtnClick()
        {
            ChangeChooseBg(m_OtherSubjectImage);
            subject = EnumSubject.None;
            activity = EnumSchoolActivity.Activity;
        }
        
        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
        }

        /// <summary>
        /// 选中改变背景图片与字体颜色
        /// </summary>
        /// <param name="image"></param>
        private void ChangeChooseBg(Image image)
        {
            // Confirm becomes clickable as soon as any button is selected; only OnOpen disables it
            // again.
            m_UniversityActivityConfirmButton.interactable = true;
            // The highlight color is taken from the study description text, so restyling that
            // label also changes the highlight color.
            var selectColor= m_ReStudyDescTextMeshProUGUI.color;
            // One pass restyles every mapped button: the matching Image gets the selected look and
            // all others get the normal look, so at most one button appears selected.
            foreach (var item in _btnImages)
            {
                if (image == item.Key)
                {
                    // Child 1 of each button is assumed to be a label; a button whose children are
                    // in another order throws here.
                    item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = selectColor;
                    if (item.Value == 0)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = selectColor;
                        item.Key.sprite = _longButtonSelect;
                    }
                    else if (item.Value == 2)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = selectColor;
                        item.Key.sprite = _OtherButtonSelect;
                    }
                    else
                    {
                        // For subject buttons, child 0 is an Image rather than text, so it is
                        // tinted instead.
                        item.Key.transform.GetChild(0).GetComponent<Image>().color = selectColor;
                        item.Key.sprite = _subjectButtonSelect;
                    }
                }
                else
                {
                    item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
                    if (item.Value == 0)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                        item.Key.sprite = _longButtonNormal;
                    }
                    else if (item.Value == 2)
                    {
                        item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                        item.Key.sprite = _OtherButtonNormal;
                    }
                    else
                    {
                        item.Key.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                        item.Key.sprite = _subjectButtonNormal;
                    }
                    // Only unselected buttons have their own Image tint reset to white; the
                    // selected one keeps its current tint.
                    item.Key.color = Color.white;
                    
                }
            }
        }

        /// <summary>
        /// 修改字体颜色
        /// </summary>
        private void ChangeColor(Transform target, bool select)
        {
            // Tints every direct child's text with the highlight color when select is true,
            // otherwise white. Every child must carry a TextMeshProUGUI or GetComponent returns
            // null and the assignment throws.
            var selectColor = m_ReStudyDescTextMeshProUGUI.color;
            for (int i = 0; i < target.childCount; i++)
            {
                target.GetChild(i).GetComponent<TextMeshProUGUI>().color = select? selectColor:Color.white;
            }
        }

        /// <summary>
        /// 清理标签
        /// </summary>
        private void ClearTag()
        {
            // Applies the same unselected styling as the else branch of ChangeChooseBg to every
            // button, but leaves each Image's own tint and the confirm button's state unchanged.
            foreach (var item in _btnImages)
            {
                // Relies on the same child layout as ChangeChooseBg: child 1 is text, and child 0
                // is text for kinds 0 and 2 and an Image for kind 1.
                item.Key.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = Color.white;
                if (item.Value == 0)
                {
                    item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                    item.Key.sprite = _longButtonNormal;
                }
                else if (item.Value == 2)
                {
                    item.Key.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = Color.white;
                    item.Key.sprite = _OtherButtonNormal;
                }
                else
                {
                    item.Key.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                    item.Key.sprite = _subjectButtonNormal;
                }
            }

        }
    }
}
