/*
 * Shows the player's school grades on a blackboard panel and animates each grade label when its
 * value changes. The number of entries in LifePlayer.SelfPlayer.SchoolHistory picks the layout.
 * With four entries the university rows are shown (major, elective and general courses, plus sing,
 * dance and perform rows for art majors); otherwise the five school subject rows are shown, with
 * an optional art row when there are three entries. InstallField binds the child widgets by
 * hierarchy path and OnInit loads the icon sprites. RefeshGrades then writes every visible label
 * at once. RegisterGradeCB and RemoveGradeCB attach and detach the per-grade handlers, and each
 * handler rolls one label from its old value to its new one.
 */
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Threading;
using SecondLife.Helper;
using SecondLife.Game.LifeCareer;
using SecondLife.Data;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.StudyCareerPanelNS
{
    public class GradesBlackbordUIGroup : UIGroupBase
    {
        /// <summary>
        /// These serialized references can be set in the editor, but InstallField overwrites every
        /// one of them except m_Parent by looking the widgets up by child path.
        /// </summary>
        [SerializeField]
        private StudyCareerPanel m_Parent = default;
        [SerializeField]
        private Image m_GradesBlackbordImage = default;
        [SerializeField]
        private RectTransform m_MathRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_MathLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_ScienceRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_ScienceLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_ChineseRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_ChineseLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_BodyExcerciseRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_BodyExcerciseLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_EnglishRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_EnglishLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_HighSchoolArtRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_HighSchoolArtLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_UniversityGradeRootRectTransform = default;
        [SerializeField]
        private RectTransform m_MajorCourseRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_MajorCourseLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_ElectiveCourseRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_ElectiveCourseLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_GeneralCourseRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_GeneralCourseLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_UniversitySingRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_UniversitySingLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_UniversityPerformRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_UniversityPerformLabelTextMeshProUGUI = default;
        [SerializeField]
        private RectTransform m_UniversityDanceRectTransform = default;
        [SerializeField]
        private TextMeshProUGUI m_UniversityDanceLabelTextMeshProUGUI = default;

        /// <summary>
        /// Icons taken from the sprite atlas in OnInit; they stay null until OnInit has run, and
        /// RefeshGrades assigns them to the Science and HighSchoolArt icon images.
        /// </summary>
        private Sprite m_scienceIcon;
        private Sprite m_comprehensiveIcon;
        private Sprite singSprite;
        private Sprite danceSprite;

        /// <summary>
        /// One token source per animated label. Each handler cancels its label's previous source
        /// before starting a new roll, so only the newest roll writes to that label.
        /// </summary>
        private CancellationTokenSource scienceSource;
        private CancellationTokenSource mathematicsSource;
        private CancellationTokenSource chineseSource;
        private CancellationTokenSource englishSource;
        private CancellationTokenSource physicalSource;
        private CancellationTokenSource professionalCoursesSource;
        private CancellationTokenSource electiveCoursesSource;
        private CancellationTokenSource generalCoursesSource;
        /// <summary>
        /// Binds every widget by a fixed path under this group's Transform. Transform.Find returns
        /// null for a missing child, so the GetComponent call on that line throws. Renaming or
        /// moving any child in the prefab therefore means updating its path here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_GradesBlackbordImage = Transform.GetComponent<Image>();
            m_MathRectTransform = Transform.Find("Math").GetComponent<RectTransform>();
            m_MathLabelTextMeshProUGUI = Transform.Find("Math/MathLabel").GetComponent<TextMeshProUGUI>();
            m_ScienceRectTransform = Transform.Find("Science").GetComponent<RectTransform>();
            m_ScienceLabelTextMeshProUGUI = Transform.Find("Science/ScienceLabel").GetComponent<TextMeshProUGUI>();
            m_ChineseRectTransform = Transform.Find("Chinese").GetComponent<RectTransform>();
            m_ChineseLabelTextMeshProUGUI = Transform.Find("Chinese/ChineseLabel").GetComponent<TextMeshProUGUI>();
            m_BodyExcerciseRectTransform = Transform.Find("BodyExcercise").GetComponent<RectTransform>();
            m_BodyExcerciseLabelTextMeshProUGUI = Transform.Find("BodyExcercise/BodyExcerciseLabel").GetComponent<TextMeshProUGUI>();
            m_EnglishRectTransform = Transform.Find("English").GetComponent<RectTransform>();
            m_EnglishLabelTextMeshProUGUI = Transform.Find("English/EnglishLabel").GetComponent<TextMeshProUGUI>();
            m_HighSchoolArtRectTransform = Transform.Find("HighSchoolArt").GetComponent<RectTransform>();
            m_HighSchoolArtLabelTextMeshProUGUI = Transform.Find("HighSchoolArt/HighSchoolArtLabel").GetComponent<TextMeshProUGUI>();
            // The university rows all sit under UniversityGradeRoot, so their lookup paths include
            // that prefix.
            m_UniversityGradeRootRectTransform = Transform.Find("UniversityGradeRoot").GetComponent<RectTransform>();
            m_MajorCourseRectTransform = Transform.Find("UniversityGradeRoot/MajorCourse").GetComponent<RectTransform>();
            m_MajorCourseLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/MajorCourse/MajorCourseLabel").GetComponent<TextMeshProUGUI>();
            m_ElectiveCourseRectTransform = Transform.Find("UniversityGradeRoot/ElectiveCourse").GetComponent<RectTransform>();
            m_ElectiveCourseLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/ElectiveCourse/ElectiveCourseLabel").GetComponent<TextMeshProUGUI>();
            m_GeneralCourseRectTransform = Transform.Find("UniversityGradeRoot/GeneralCourse").GetComponent<RectTransform>();
            m_GeneralCourseLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/GeneralCourse/GeneralCourseLabel").GetComponent<TextMeshProUGUI>();
            m_UniversitySingRectTransform = Transform.Find("UniversityGradeRoot/UniversitySing").GetComponent<RectTransform>();
            m_UniversitySingLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/UniversitySing/UniversitySingLabel").GetComponent<TextMeshProUGUI>();
            m_UniversityPerformRectTransform = Transform.Find("UniversityGradeRoot/UniversityPerform").GetComponent<RectTransform>();
            m_UniversityPerformLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/UniversityPerform/UniversityPerformLabel").GetComponent<TextMeshProUGUI>();
            m_UniversityDanceRectTransform = Transform.Find("UniversityGradeRoot/UniversityDance").GetComponent<RectTransform>();
            m_UniversityDanceLabelTextMeshProUGUI = Transform.Find("UniversityGradeRoot/UniversityDance/UniversityDanceLabel").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// This lifecycle override and the next three only forward to the base class; grade display
        /// is driven by the public methods further down.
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
        /// Stores the owning panel reference.
        /// </summary>
        public virtual void BindParent(StudyCareerPanel parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Loads the four icons by name from the GeneralAtlas sprite atlas obtained through the
        /// game database.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            var sa = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("GeneralAtlas");
            m_comprehensiveIcon = sa.GetSprite("Img_occupation_student_Comprehensive");
            m_scienceIcon = sa.GetSprite("Img_occupation_student_science");
            singSprite = sa.GetSprite("Img_occupation_student_Sing");
            danceSprite = sa.GetSprite("Img_occupation_student_Dance");
        }

        /// <summary>
        /// Subscribes the change handlers for only one grade set, chosen by the same SchoolHistory
        /// count test that RefeshGrades uses. Sing, dance and act abilities get no handler, so
        /// their labels change only when RefeshGrades runs again.
        /// </summary>
        public void RegisterGradeCB()
        {
            // A count of 4 selects the three university course grades; any other count selects the
            // five school subjects.
            if(LifePlayer.SelfPlayer.SchoolHistory.Count == 4)
            {
                LifePlayer.SelfPlayer.ProfessionalCourses.UIMsgAction += OnProfessionalCoursesChange;
                LifePlayer.SelfPlayer.ElectiveCourses.UIMsgAction += OnElectiveCoursesChange;
                LifePlayer.SelfPlayer.GeneralCourses.UIMsgAction += OnGeneralCoursesChange;
            }
            else
            {
                LifePlayer.SelfPlayer.Science.UIMsgAction += OnScienceChange;
                LifePlayer.SelfPlayer.Mathematics.UIMsgAction += OnMathematicsChange;
                LifePlayer.SelfPlayer.Chinese.UIMsgAction += OnChineseChange;
                LifePlayer.SelfPlayer.English.UIMsgAction += OnEnglishChange;
                LifePlayer.SelfPlayer.Physical.UIMsgAction += OnPhysicalChange;
            }
        }

        /// <summary>
        /// Must see the same SchoolHistory count that RegisterGradeCB saw. If the count changes
        /// between the two calls, this method removes handlers from the other grade set and the
        /// original handlers stay attached to the player's values.
        /// </summary>
        public void RemoveGradeCB()
        {
            if(LifePlayer.SelfPlayer.SchoolHistory.Count == 4)
            {
                LifePlayer.SelfPlayer.ProfessionalCourses.UIMsgAction -= OnProfessionalCoursesChange;
                LifePlayer.SelfPlayer.ElectiveCourses.UIMsgAction -= OnElectiveCoursesChange;
                LifePlayer.SelfPlayer.GeneralCourses.UIMsgAction -= OnGeneralCoursesChange;
            }
            else
            {
                LifePlayer.SelfPlayer.Science.UIMsgAction -= OnScienceChange;
                LifePlayer.SelfPlayer.Mathematics.UIMsgAction -= OnMathematicsChange;
                LifePlayer.SelfPlayer.Chinese.UIMsgAction -= OnChineseChange;
                LifePlayer.SelfPlayer.English.UIMsgAction -= OnEnglishChange;
                LifePlayer.SelfPlayer.Physical.UIMsgAction -= OnPhysicalChange;
            }
        }

        /// <summary>
        /// Writes the current values straight into the labels with no animation and switches row
        /// visibility for the current school stage. Call it after OnInit, because the icon sprites
        /// it assigns come from there.
        /// </summary>
        public void RefeshGrades()
        {
            if(LifePlayer.SelfPlayer.SchoolHistory.Count == 4)
            {
                // The university branch hides all five school subject rows and the high-school art
                // row, and shows the three course rows.
                m_ScienceRectTransform.gameObject.SetActive(false);
                m_MathRectTransform.gameObject.SetActive(false);
                m_ChineseRectTransform.gameObject.SetActive(false);
                m_EnglishRectTransform.gameObject.SetActive(false);
                m_BodyExcerciseRectTransform.gameObject.SetActive(false);

                m_MajorCourseRectTransform.gameObject.SetActive(true);
                m_ElectiveCourseRectTransform.gameObject.SetActive(true);
                m_GeneralCourseRectTransform.gameObject.SetActive(true);

                m_HighSchoolArtRectTransform.gameObject.SetActive(false);

                // The sing, dance and perform rows are turned on and filled only for art majors.
                // Their labels use literal format strings rather than CoreMain.Loc lookups.
                if(LifePlayer.SelfPlayer.IsArtMajor)
                {
                    m_UniversityDanceRectTransform.gameObject.SetActive(true);
                    m_UniversitySingRectTransform.gameObject.SetActive(true);
                    m_UniversityPerformRectTransform.gameObject.SetActive(true);
                    m_UniversitySingLabelTextMeshProUGUI.text = string.Format("唱歌能力：{0}", LifePlayer.SelfPlayer.SingAbility.Value.ToString());
                    m_UniversityDanceLabelTextMeshProUGUI.text = string.Format("舞蹈能力：{0}", LifePlayer.SelfPlayer.DanceAbility.Value.ToString());
                    m_UniversityPerformLabelTextMeshProUGUI.text = string.Format("表演能力：{0}", LifePlayer.SelfPlayer.ActAbility.Value.ToString());
                }

                // Each course label is formatted from a localized format string whose {0} slot
                // takes the grade value. The handlers below pass the same keys, so animated text
                // matches the static text.
                m_MajorCourseLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.majorGradeFormat]"), LifePlayer.SelfPlayer.ProfessionalCourses.Value);
                m_ElectiveCourseLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.electiveCoursesGradeFormat]"), LifePlayer.SelfPlayer.ElectiveCourses.Value);
                m_GeneralCourseLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.generalCoursesGradeFormat]"), LifePlayer.SelfPlayer.GeneralCourses.Value);
            }
            else
            {
                // The school branch shows the five subject rows and hides every university row,
                // including the three art rows.
                m_ScienceRectTransform.gameObject.SetActive(true);
                m_MathRectTransform.gameObject.SetActive(true);
                m_ChineseRectTransform.gameObject.SetActive(true);
                m_EnglishRectTransform.gameObject.SetActive(true);
                m_BodyExcerciseRectTransform.gameObject.SetActive(true);

                m_MajorCourseRectTransform.gameObject.SetActive(false);
                m_ElectiveCourseRectTransform.gameObject.SetActive(false);
                m_GeneralCourseRectTransform.gameObject.SetActive(false);

                m_UniversityDanceRectTransform.gameObject.SetActive(false);
                m_UniversitySingRectTransform.gameObject.SetActive(false);
                m_UniversityPerformRectTransform.gameObject.SetActive(false);

                // The art row is considered only at a SchoolHistory count of 3. At other counts
                // this branch leaves its visibility unchanged.
                if(LifePlayer.SelfPlayer.SchoolHistory.Count == 3)
                {
                    // The player's ArtType picks the art row. None hides it; Sing and Dance show
                    // it with the matching ability value and icon.
                    switch(LifePlayer.SelfPlayer.ArtType)
                    {
                        case ArtType.None:
                            m_HighSchoolArtRectTransform.gameObject.SetActive(false);
                            break;
                        case ArtType.Sing:
                            m_HighSchoolArtRectTransform.gameObject.SetActive(true);
                            m_HighSchoolArtLabelTextMeshProUGUI.text = string.Format("唱歌能力：{0}", LifePlayer.SelfPlayer.SingAbility.Value.ToString());
                            // The child named Icon is found again on every refresh, and its sprite
                            // is swapped to match the art type.
                            m_HighSchoolArtRectTransform.Find("Icon").GetComponent<Image>().sprite = singSprite;
                            break;
                        case ArtType.Dance:
                            m_HighSchoolArtRectTransform.gameObject.SetActive(true);
                            m_HighSchoolArtLabelTextMeshProUGUI.text = string.Format("舞蹈能力：{0}", LifePlayer.SelfPlayer.DanceAbility.Value.ToString());
                            m_HighSchoolArtRectTransform.Find("Icon").GetComponent<Image>().sprite = danceSprite;
                            break;
                    }
                }

                // The Science row doubles as two subjects. At a SchoolHistory count of 1 it uses
                // the science format key; at any other count it uses the comprehensive one. Both
                // read SelfPlayer.Science.
                m_ScienceLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic." + (LifePlayer.SelfPlayer.SchoolHistory.Count == 1 ? "scienceGradeFormat" : "comprehensiveGradeFormat") + "]"), LifePlayer.SelfPlayer.Science.Value);
                // Same test as the label above. For example, a count of 2 gives
                // m_comprehensiveIcon and the comprehensive format string.
                m_ScienceRectTransform.Find("Icon").GetComponent<Image>().sprite = LifePlayer.SelfPlayer.SchoolHistory.Count == 1 ? m_scienceIcon : m_comprehensiveIcon;
                m_MathLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.mathGradeFormat]"), LifePlayer.SelfPlayer.Mathematics.Value);
                m_ChineseLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.chineseGradeFormat]"), LifePlayer.SelfPlayer.Chinese.Value);
                m_EnglishLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.englishGradeFormat]"), LifePlayer.SelfPlayer.English.Value);
                m_BodyExcerciseLabelTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.physicsGradeFormat]"), LifePlayer.SelfPlayer.Physical.Value);
            }
        }

        /// <summary>
        /// The handler treats val as the change just applied and reads the already-updated value.
        /// For example, Science going from 70 to 78 fires with val 8, and the roll runs from 78 - 8
        /// = 70 up to 78.
        /// </summary>
        private void OnScienceChange(int val)
        {
            int current = LifePlayer.SelfPlayer.Science.Value;
            // Cancels any roll still running on this label so it can't overwrite the new one; the
            // new source is then stored for the next call to cancel.
            scienceSource?.SafeCancel();
            scienceSource = new CancellationTokenSource();
            // The format key is picked at call time with the same count test as RefeshGrades, so
            // the rolling text keeps the science or comprehensive wording that is on screen. The
            // returned task is not awaited.
            UIComponetHelper.NumberRoll(m_ScienceLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic." + (LifePlayer.SelfPlayer.SchoolHistory.Count == 1 ? "scienceGradeFormat" : "comprehensiveGradeFormat") + "]"), 0.1f, scienceSource.Token).Forget();
        }

        /// <summary>
        /// Same pattern for mathematics: it rolls m_MathLabelTextMeshProUGUI from current - val to
        /// current using the math format key.
        /// </summary>
        private void OnMathematicsChange(int val)
        {
            int current = LifePlayer.SelfPlayer.Mathematics.Value;
            mathematicsSource?.SafeCancel();
            mathematicsSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_MathLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.mathGradeFormat]"), 0.1f, mathematicsSource.Token).Forget();
        }

        /// <summary>
        /// Same pattern for Chinese: it cancels the previous Chinese roll, then animates the label
        /// with the chinese format key.
        /// </summary>
        private void OnChineseChange(int val)
        {
            int current = LifePlayer.SelfPlayer.Chinese.Value;
            chineseSource?.SafeCancel();
            chineseSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_ChineseLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.chineseGradeFormat]"), 0.1f, chineseSource.Token).Forget();
        }

        /// <summary>
        /// Same pattern for English. A negative val rolls downward; for example, 60 with val -5
        /// rolls from 65 to 60.
        /// </summary>
        private void OnEnglishChange(int val)
        {
            int current = LifePlayer.SelfPlayer.English.Value;
            englishSource?.SafeCancel();
            englishSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_EnglishLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.englishGradeFormat]"), 0.1f, englishSource.Token).Forget();
        }

        /// <summary>
        /// Physical drives the BodyExcercise row, so this handler targets
        /// m_BodyExcerciseLabelTextMeshProUGUI with the physics format key.
        /// </summary>
        private void OnPhysicalChange(int val)
        {
            int current = LifePlayer.SelfPlayer.Physical.Value;
            physicalSource?.SafeCancel();
            physicalSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_BodyExcerciseLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.physicsGradeFormat]"), 0.1f, physicalSource.Token).Forget();
        }

        /// <summary>
        /// ProfessionalCourses drives the MajorCourse row. It is subscribed only at a SchoolHistory
        /// count of 4, when that row is visible.
        /// </summary>
        private void OnProfessionalCoursesChange(int val)
        {
            int current = LifePlayer.SelfPlayer.ProfessionalCourses.Value;
            professionalCoursesSource?.SafeCancel();
            professionalCoursesSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_MajorCourseLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.majorGradeFormat]"), 0.1f, professionalCoursesSource.Token).Forget();
        }

        /// <summary>
        /// Same pattern for elective courses, with its own token source so it can't cancel the
        /// rolls of other labels.
        /// </summary>
        private void OnElectiveCoursesChange(int val)
        {
            int current = LifePlayer.SelfPlayer.ElectiveCourses.Value;
            electiveCoursesSource?.SafeCancel();
            electiveCoursesSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_ElectiveCourseLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.electiveCoursesGradeFormat]"), 0.1f, electiveCoursesSource.Token).Forget();
        }

        /// <summary>
        /// Same pattern for general courses. It reads GeneralCourses.Value after the change and
        /// animates from current - val to current with the general courses format key.
        /// </summary>
        private void OnGeneralCoursesChange(int val)
        {
            int current = LifePlayer.SelfPlayer.GeneralCourses.Value;
            generalCoursesSource?.SafeCancel();
            generalCoursesSource = new CancellationTokenSource();
            UIComponetHelper.NumberRoll(m_GeneralCourseLabelTextMeshProUGUI, current - val, current,
            CoreMain.Loc.GS("[GradesBlackbordUIGroupLogic.generalCoursesGradeFormat]"), 0.1f, generalCoursesSource.Token).Forget();
        }
    }
}
