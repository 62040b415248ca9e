/*
 * Shows the player's name, a student number, the high-school subject scores and their total on one
 * sub-panel of the voluntary-application panel, using text from the localization table.
 * InstallField has to run first, because it looks up the five labels by child name. OnInit then
 * writes a localized placeholder into the grade content label. RefreshGrades is called from
 * outside and overwrites every label with SelfPlayer's current data.
 */
namespace HotFixUIForm.StudentVoluntaryPanelNS
{
    /// <summary>
    /// 志愿成绩UI
    /// </summary>
    public class GradesUIGroup : Wingjoy.Framework.Runtime.HotFix.UI.UIGroupBase
    {
        /// <summary>
        /// Back-reference to the owning panel, assigned through BindParent.
        /// </summary>
        [UnityEngine.SerializeField]
        private StudentVoluntaryPanel m_Parent;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_GradeTitleTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_NameTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_StudentIDTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_GradeContentTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_TotalScoreTextMeshProUGUI;

        /// <summary>
        /// Looks up each label by its direct child name under Transform. If a child is renamed or
        /// missing, Find returns null and the GetComponent call throws, so the prefab hierarchy
        /// must match these strings exactly.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_GradeTitleTextMeshProUGUI = Transform.Find("GradeTitle").GetComponent<TMPro.TextMeshProUGUI>();
            m_NameTextMeshProUGUI = Transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
            m_StudentIDTextMeshProUGUI = Transform.Find("StudentID").GetComponent<TMPro.TextMeshProUGUI>();
            m_GradeContentTextMeshProUGUI = Transform.Find("GradeContent").GetComponent<TMPro.TextMeshProUGUI>();
            m_TotalScoreTextMeshProUGUI = Transform.Find("TotalScore").GetComponent<TMPro.TextMeshProUGUI>();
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

        public virtual void BindParent(StudentVoluntaryPanel parent)
        {
            m_Parent = parent;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The gradeShow text stays visible only until RefreshGrades replaces it with the
            // formatted scores.
            m_GradeContentTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[GradesUIGroupLogic.gradeShow]");
        }

        public void RefreshGrades()
        {
            // Each label is built by filling a localized format string from Loc.GS with
            // string.Format, so the placeholders in the localization entry must match the argument
            // count passed here.
            m_NameTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[GradesUIGroupLogic.nameFormat]"), SecondLife.Data.LifePlayer.SelfPlayer.FullName);
            // The student number is the fixed literal below, so it is the same for every player.
            m_StudentIDTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[GradesUIGroupLogic.schoolNumFormat]"), 1642829100);
            // Chinese, mathematics and English go through ?. so that a missing subject yields
            // null, which string.Format renders as empty text. HighScience is passed as it is.
            m_GradeContentTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[GradesUIGroupLogic.highGradesFormat]"),
                SecondLife.Data.LifePlayer.SelfPlayer.HighChinese?.Value,
                SecondLife.Data.LifePlayer.SelfPlayer.HighMathematics?.Value,
                SecondLife.Data.LifePlayer.SelfPlayer.HighEnglish?.Value,
                SecondLife.Data.LifePlayer.SelfPlayer.HighScience);
            // The total is read from HighScoreSum rather than summed from the four subject values
            // above, so the two can differ if the player data does.
            m_TotalScoreTextMeshProUGUI.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ExamGrade.High2]"), SecondLife.Data.LifePlayer.SelfPlayer.HighScoreSum);
        }
    }
}
