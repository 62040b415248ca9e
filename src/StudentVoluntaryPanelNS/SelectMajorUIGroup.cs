/*
 * Shows one university's details, its minimum scores for the two previous years and a scrollable
 * list of its majors, and lets the player pick one. Opening with user data sets the parent's
 * university, clears its major and turns on auto mode. Opening without user data reuses the
 * parent's university and the major list kept from before. Every open clears the list and refills
 * it from a template button, and score and art-exam rules decide which buttons work. A click
 * closes the group and passes the major to SchoolMajorComplete in auto mode, or to
 * ChangeMahorChoose otherwise.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace HotFixUIForm.StudentVoluntaryPanelNS
{
    /// <summary>
    /// 选择志愿UIGroup
    /// </summary>
    public class SelectMajorUIGroup : Wingjoy.Framework.Runtime.HotFix.UI.UIGroupBase
    {
        /// <summary>
        /// Majors of the current university. It is set only when OnOpen receives user data, and is
        /// otherwise kept from an earlier open.
        /// </summary>
        private List<SecondLife.Game.LifeCareer.Major> _curMajors;
        /// <summary>
        /// True when the latest OnOpen had user data. OnMajorBtnClick uses it to choose which
        /// parent method receives the pick.
        /// </summary>
        private bool isAutoProcedure;

        [UnityEngine.SerializeField]
        private StudentVoluntaryPanel m_Parent;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image m_RootImage;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image m_SchoolEmblemImage;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_SchoolNameTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image m_NormalChooolTagImage;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_NormalChooolTagLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Image m_KeySchoolTagImage;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_KeySchoolTagLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_ShoolHistoryDescTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_YearFractionLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_YearTagTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_TimesTagTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_LoweastScoreTagTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_FirstYearTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_FirstTimesTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_FirstLoweastScoreTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_SecondYearTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_SecondTimesTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_SecondLoweastScoreTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_ClickToChooseLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.ScrollRect m_ScrollScrollRect;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_CloseButton;
        /// <summary>
        /// Hidden template under Root/temp that GenerateMajor clones once per major. It must
        /// contain children named MajorName, YearsLabel and FeeLabel.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_MajorButtonButton;

        /// <summary>
        /// Static labels are filled once at init. The per-university content is written on every
        /// open instead.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_NormalChooolTagLabelTextMeshProUGUI.text = SecondLife.Definition.ConstantVariable.Constant.LocStr.NormalUniversity;
            m_KeySchoolTagLabelTextMeshProUGUI.text = SecondLife.Definition.ConstantVariable.Constant.LocStr.KeyUniversity;
            m_YearFractionLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.recentYearsScore]");
            m_YearTagTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.yearNum]");
            m_TimesTagTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.admissionBatch]");
            m_LoweastScoreTagTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.loweastScoreRequire]");
            m_ClickToChooseLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.clickToChooseMajor]");

            // Listeners are cleared first so that repeated inits leave a single close handler.
            m_CloseButton.onClick.RemoveAllListeners();
            SecondLife.Helper.CustomHelper.AddListenerWithAudio(m_CloseButton, () => { Close(); });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // HandleDatas must come before LoadMajors, because LoadMajors reads the parent's
            // university that HandleDatas may just have set. ClearChilds removes the previous
            // open's major buttons so they do not pile up in the list.
            HandleDatas(userData);
            SecondLife.Helper.CustomHelper.ClearChilds(m_ScrollScrollRect.content);

            LoadMajors();
        }

        private void HandleDatas(object userData)
        {
            if (userData != null)
            {
                // User data must be a boxed KeyValuePair of University to List of Major. Any other
                // type makes this unboxing cast throw InvalidCastException.
                var cur = (KeyValuePair< SecondLife.Game.LifeCareer.University, List<SecondLife.Game.LifeCareer.Major>> )userData;
                m_Parent.CurChooseUniversity = cur.Key;
                // Clearing the parent's major forces a fresh major pick whenever a new university
                // is handed in.
                m_Parent.CurChooseMajor = null;
                _curMajors = cur.Value;
            }
            // A null userData keeps the old _curMajors but switches to manual mode, so a later
            // click goes to ChangeMahorChoose.
            isAutoProcedure = userData != null;
        }

        private void LoadMajors()
        {
            // The emblem loads asynchronously and the task is discarded with Forget, so the text
            // fields below are filled before the sprite arrives. The parent is passed as the
            // load's scope object.
            SecondLife.Helper.CustomHelper.LoadSprite(
                m_Parent.CurChooseUniversity.Icon, m_SchoolEmblemImage,
                new UnityEngine.Vector2(300, 300), ScopeObject: m_Parent).Forget();
            m_SchoolNameTextMeshProUGUI.text = m_Parent.CurChooseUniversity.Name;
            // The Normal and Key tags are toggled separately: each level shows its own tag, and
            // any other level hides both.
            m_NormalChooolTagImage.gameObject.SetActive(m_Parent.CurChooseUniversity.Level == SecondLife.API.EnumUniversityLevel.Normal);
            m_KeySchoolTagImage.gameObject.SetActive(m_Parent.CurChooseUniversity.Level == SecondLife.API.EnumUniversityLevel.Key);
            m_ShoolHistoryDescTextMeshProUGUI.text =  
                string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.schoolInfoFormat]"),
                m_Parent.CurChooseUniversity.Name, 
                SecondLife.Helper.CustomHelper.GetRegionDesc( m_Parent.CurChooseUniversity.Region), 
                m_Parent.CurChooseUniversity.City);

            SetFraction(m_Parent.CurChooseUniversity);

            GenerateMajor();
        }

        private void SetFraction(SecondLife.Game.LifeCareer.University university)
        {

            // Both history rows share one batch label: the first-batch text by default, or the
            // junior-college text when IsJuniorCollege is true.
            var firstTag = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.benKeFirstBatch]");
            if (university.IsJuniorCollege == true)
            {
                firstTag = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.JuniorCollege]");
            }
            // Row years come from the device clock. A current year of N puts N-1 in the first row
            // with GetUniversityScore(university, 1), and N-2 in the second row with argument 2.
            var date = System.DateTime.Now;
            m_FirstYearTextMeshProUGUI.text = $"{date.Year - 1}";
            m_FirstTimesTextMeshProUGUI.text = firstTag;
            m_FirstLoweastScoreTextMeshProUGUI.text = m_Parent.GetUniversityScore(university, 1).ToString();

            m_SecondYearTextMeshProUGUI.text = $"{date.Year - 2}";
            m_SecondTimesTextMeshProUGUI.text = firstTag;
            m_SecondLoweastScoreTextMeshProUGUI.text = m_Parent.GetUniversityScore(university, 2).ToString();
        }
        private void GenerateMajor()
        {
            // Iterates the stored majors, so an empty list produces no buttons and a null list
            // throws.
            for (int i = 0; i < _curMajors.Count; i++)
            {
                var major = _curMajors[i];
                // The clone is parented to the scroll content, which ClearChilds empties on the
                // next open.
                var childButton = UnityEngine.Object.Instantiate(m_MajorButtonButton.gameObject, m_ScrollScrollRect.content.transform).GetComponent<UnityEngine.UI.Button>();
                childButton.transform.Find("MajorName").GetComponent<TMPro.TextMeshProUGUI>().text = major.Name;
                childButton.transform.Find("YearsLabel").GetComponent<TMPro.TextMeshProUGUI>().text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.schoolYearRuleFormat]"), major.Years);
                // The yearly fee comes from the parent's GetFeeForMajor rather than from a field
                // on the major.
                childButton.transform.Find("FeeLabel").GetComponent<TMPro.TextMeshProUGUI>().text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[SelectMajorUIGroupLogic.schoolFeeAYearFormat]"), m_Parent.GetFeeForMajor(major));
                // Score gate: the comparison uses GetUniversityScore without a year argument. A
                // HighScoreSum below that value leaves the button disabled with no listener;
                // otherwise the listeners are reset and a click selects the major. For example,
                // 580 against 600 stays locked, while 600 against 600 unlocks.
                if (SecondLife.Data.LifePlayer.SelfPlayer.HighScoreSum < m_Parent.GetUniversityScore(m_Parent.CurChooseUniversity))
                {
                    childButton.interactable = false;
                }
                else
                {
                    childButton.onClick.RemoveAllListeners();
                    SecondLife.Helper.CustomHelper.AddListenerWithAudio(childButton, () => OnMajorBtnClick(major));
                }

                // Art majors get their handlers reworked after the score gate. When ArtType is
                // None, the click handler is replaced with one that shows a double-button dialog
                // saying art majors are open only to art-exam students, and interactable is left
                // as the score gate set it.
                if (major.IsArtMajor)
                {
                    if (SecondLife.Data.LifePlayer.SelfPlayer.ArtType == SecondLife.Game.LifeCareer.ArtType.None)
                    {
                        childButton.onClick.RemoveAllListeners();
                        SecondLife.Helper.CustomHelper.AddListenerWithAudio(childButton, () =>
                        {
                            SecondLife.Game.LifeDialog.DialogObjectExtensions.Show(SecondLife.Game.LifeDialog.DialogObjectExtensions
                                .AddText(SecondLife.Game.LifeDialog.DialogObjectExtensions
                                .SetTitle(SecondLife.Game.LifeDialog.DialogFactory
                                .Dialog(SecondLife.API.EnumDialogType.DoubleButton, SecondLife.API.EnumDialogStyle.DefauleTitleStyleType005, SecondLife.API.EnumActivitiesType.None, SecondLife.API.EnumAnimType.Normal,0,null), "志愿填报")
                                ,"艺术相关专业仅限参加艺术考试的艺考生报名")
                                ,SecondLife.UI.EnumDialogPriorityType.Middle,null, SecondLife.Game.LifeAudio.EnumSfxAudio.AD
                                , false);

                        });
                    }
                    else if (SecondLife.Data.LifePlayer.SelfPlayer.ArtSchoolGuid == m_Parent.CurChooseUniversity.GUID
                            && SecondLife.Data.LifePlayer.SelfPlayer.HighScoreSum + SecondLife.Data.LifePlayer.SelfPlayer.ArtExamSroce >= m_Parent.GetUniversityScore(m_Parent.CurChooseUniversity))
                    {
                        // An art student whose ArtSchoolGuid matches this university has
                        // ArtExamSroce added to the total. For example, 550 plus 80 makes 630,
                        // which meets a 600 requirement and re-enables the button even though 550
                        // alone failed. Any other art case keeps the score-gate outcome.
                        childButton.interactable = true;
                        childButton.onClick.RemoveAllListeners();
                        SecondLife.Helper.CustomHelper.AddListenerWithAudio(childButton, () => OnMajorBtnClick(major));
                    }
                }
            }
        }

        private void OnMajorBtnClick(SecondLife.Game.LifeCareer.Major major)
        {
            // Logs the chosen university and major for debugging.
            UnityEngine.Debug.Log($"当前选择=>{m_Parent.CurChooseUniversity.Name} {major.Name}专业");
            // The group closes before the parent is notified, so the parent's follow-up runs with
            // this group already closed.
            Close();
            // Auto mode hands the university and major to the parent together as a pair. Manual
            // mode passes only the major, and the parent's current university stays as it is.
            if (isAutoProcedure)
            {
                m_Parent.SchoolMajorComplete(new KeyValuePair< SecondLife.Game.LifeCareer.University, SecondLife.Game.LifeCareer.Major>(m_Parent.CurChooseUniversity, major));
            }
            else
            {
                m_Parent.ChangeMahorChoose(major);
            }
        }

        /// <summary>
        /// All paths are rooted at Root and must match the prefab exactly, including the Chooool
        /// and Shool spellings used here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_RootImage = Transform.Find("Root").GetComponent<UnityEngine.UI.Image>();
            m_SchoolEmblemImage = Transform.Find("Root/SchoolMsg/SchoolEmblem").GetComponent<UnityEngine.UI.Image>();
            m_SchoolNameTextMeshProUGUI = Transform.Find("Root/SchoolMsg/SchoolName").GetComponent<TMPro.TextMeshProUGUI>();
            m_NormalChooolTagImage = Transform.Find("Root/SchoolMsg/NormalChooolTag").GetComponent<UnityEngine.UI.Image>();
            m_NormalChooolTagLabelTextMeshProUGUI = Transform.Find("Root/SchoolMsg/NormalChooolTag/NormalChooolTagLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_KeySchoolTagImage = Transform.Find("Root/SchoolMsg/KeySchoolTag").GetComponent<UnityEngine.UI.Image>();
            m_KeySchoolTagLabelTextMeshProUGUI = Transform.Find("Root/SchoolMsg/KeySchoolTag/KeySchoolTagLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_ShoolHistoryDescTextMeshProUGUI = Transform.Find("Root/SchoolMsg/ShoolHistoryDesc").GetComponent<TMPro.TextMeshProUGUI>();
            m_YearFractionLabelTextMeshProUGUI = Transform.Find("Root/YearFraction/YearFractionLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_YearTagTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/YearTag").GetComponent<TMPro.TextMeshProUGUI>();
            m_TimesTagTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/TimesTag").GetComponent<TMPro.TextMeshProUGUI>();
            m_LoweastScoreTagTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/LoweastScoreTag").GetComponent<TMPro.TextMeshProUGUI>();
            m_FirstYearTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/FirstYear").GetComponent<TMPro.TextMeshProUGUI>();
            m_FirstTimesTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/FirstTimes").GetComponent<TMPro.TextMeshProUGUI>();
            m_FirstLoweastScoreTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/FirstLoweastScore").GetComponent<TMPro.TextMeshProUGUI>();
            m_SecondYearTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/SecondYear").GetComponent<TMPro.TextMeshProUGUI>();
            m_SecondTimesTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/SecondTimes").GetComponent<TMPro.TextMeshProUGUI>();
            m_SecondLoweastScoreTextMeshProUGUI = Transform.Find("Root/YearFraction/FormBg/SecondLoweastScore").GetComponent<TMPro.TextMeshProUGUI>();
            m_ClickToChooseLabelTextMeshProUGUI = Transform.Find("Root/ChooseMajor/ChooseLabelRoot/ClickToChooseLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Root/ChooseMajor/Scroll").GetComponent<UnityEngine.UI.ScrollRect>();
            m_CloseButton = Transform.Find("Root/Close").GetComponent<UnityEngine.UI.Button>();
            // The template is located under Root/temp and never shown itself; only its clones
            // appear in the scroll content.
            m_MajorButtonButton = Transform.Find("Root/temp/MajorButton").GetComponent<UnityEngine.UI.Button>();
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
        /// Must run before OnOpen, because HandleDatas, LoadMajors and the click handlers all
        /// dereference m_Parent.
        /// </summary>
        public virtual void BindParent(StudentVoluntaryPanel parent)
        {
            m_Parent = parent;
        }
    }
}
