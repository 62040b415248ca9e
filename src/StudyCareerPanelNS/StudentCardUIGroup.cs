/*
 * Fills a student ID card panel with the player's current school, name, grade, an ID number, a
 * time-limit line and an ID photo. InstallField resolves the card's child text and image
 * components by hierarchy path, and it has to run before OnInit, which writes the localized
 * caption texts into those fields. RefreshStudentCard then fills the value labels from
 * LifePlayer.SelfPlayer and awaits the photo. The lifecycle overrides only forward to the base
 * class.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Helper;
using TMPro;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.StudyCareerPanelNS
{
    public class StudentCardUIGroup : UIGroupBase
    {
        [UnityEngine.SerializeField] private StudyCareerPanel m_Parent = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_SchoollNameTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_NameTagTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_NameLabelTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_GradeTagTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_GradeLabelTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_IdentityTagTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_IdentityLabelTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_TimelimitTagTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI m_TimelimitLabelTextMeshProUGUI = null;
        [UnityEngine.SerializeField] private RawImage m_IDPhotoRawImage = null;


        /// <summary>
        /// Each lookup uses a path relative to this group's Transform. If a child is renamed or
        /// moved, Transform.Find returns null and the chained GetComponent call throws, so the
        /// paths must match the prefab hierarchy exactly.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_SchoollNameTextMeshProUGUI = Transform.Find("SchoollName").GetComponent<TextMeshProUGUI>();
            m_NameTagTextMeshProUGUI = Transform.Find("NameArea/NameTag").GetComponent<TextMeshProUGUI>();
            m_NameLabelTextMeshProUGUI = Transform.Find("NameArea/NameLabel").GetComponent<TextMeshProUGUI>();
            m_GradeTagTextMeshProUGUI = Transform.Find("GradeArea/GradeTag").GetComponent<TextMeshProUGUI>();
            m_GradeLabelTextMeshProUGUI = Transform.Find("GradeArea/GradeLabel").GetComponent<TextMeshProUGUI>();
            m_IdentityTagTextMeshProUGUI = Transform.Find("IdentityArea/IdentityTag").GetComponent<TextMeshProUGUI>();
            m_IdentityLabelTextMeshProUGUI = Transform.Find("IdentityArea/IdentityLabel").GetComponent<TextMeshProUGUI>();
            m_TimelimitTagTextMeshProUGUI = Transform.Find("TimelimitArea/TimelimitTag").GetComponent<TextMeshProUGUI>();
            m_TimelimitLabelTextMeshProUGUI = Transform.Find("TimelimitArea/TimelimitLabel").GetComponent<TextMeshProUGUI>();
            m_IDPhotoRawImage = Transform.Find("PhotoBg/IDPhoto").GetComponent<RawImage>();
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
        /// Stores the owning panel reference given by the caller and replaces any earlier one.
        /// </summary>
        public virtual void BindParent(StudyCareerPanel parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Only the static captions are set here, once. The matching value labels are filled later
        /// by RefreshStudentCard, so they stay as they are until that is called.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_NameTagTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentCardUIGroupLogic.nameFormat]");
            m_GradeTagTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentCardUIGroupLogic.gradeFormat]");
            m_IdentityTagTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentCardUIGroupLogic.schoolNumFormat]");
            m_TimelimitTagTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentCardUIGroupLogic.timeLimitFormat]");

        }

        /// <summary>
        /// The text labels are set synchronously before the await, so they update at once. The
        /// photo texture and the grade suffix are applied only after the photo task completes.
        /// </summary>
        public async UniTask RefreshStudentCard()
        {
            // The current school is taken as the last SchoolHistory entry. An empty history gives
            // index -1 and throws.
            m_SchoollNameTextMeshProUGUI.text = LifePlayer.SelfPlayer.SchoolHistory[ LifePlayer.SelfPlayer.SchoolHistory.Count - 1 ].Name;

            m_NameLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.FullName;
            m_GradeLabelTextMeshProUGUI.text = LifePlayer.SelfPlayer.GetGradeDescribe( );
            m_IdentityLabelTextMeshProUGUI.text = "1640192031";
            m_TimelimitLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[StudentCardUIGroupLogic.yearMonthDayFormat]"), 2027, 6, 1);

            // PhotoHelper is resolved from the CatLib container on every refresh, and the photo
            // kind comes from CustomHelper.GetStudentPhotoType.
            var photo = await App.Make<PhotoHelper>().GetIDPhoto( CustomHelper.GetStudentPhotoType());

            m_IDPhotoRawImage.texture = photo;

            // The number of schools attended serves as the current stage. For example, when Count
            // equals (int)SchoolStage.HighSchool and an ArtType is set, the suffix is appended in
            // size-30 rich text to the already-set grade description.
            if (LifePlayer.SelfPlayer.SchoolHistory.Count == ( int ) SchoolStage.HighSchool && LifePlayer.SelfPlayer.ArtType != SecondLife.Game.LifeCareer.ArtType.Undefined)
            {
                //艺术生
                m_GradeLabelTextMeshProUGUI.text = m_GradeLabelTextMeshProUGUI.text + "<size=30>(艺术生)</size>";
            }


            // For the college stage the suffix also requires IsArtMajor, so an ArtType alone is
            // not enough at this stage.
            if (LifePlayer.SelfPlayer.SchoolHistory.Count == ( int ) SchoolStage.CellegeStudent && LifePlayer.SelfPlayer.ArtType != SecondLife.Game.LifeCareer.ArtType.Undefined && LifePlayer.SelfPlayer.IsArtMajor)
            {
                //艺术生
                m_GradeLabelTextMeshProUGUI.text = m_GradeLabelTextMeshProUGUI.text + "<size=30>(艺术生)</size>";
            }
        }
    }
}
