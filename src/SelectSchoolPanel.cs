/*
 * Lets the player choose an art school to apply to, from two lists: key and ordinary universities.
 * InstallField binds the UI references by child path. On each open, both lists are cleared and
 * refilled from the university database with schools that offer an art major. The schools are
 * sorted by a score drawn at random within each school's required range, and that score is cached
 * on the panel per school and year index. Confirming a school closes and releases the panel,
 * raises the selected-school event, and opens the singing or dancing test that matches the
 * player's art type.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "SelectSchoolPanel")]
    public class SelectSchoolPanel : UIFormBase
    {
        #region UI2Code
        [SerializeField]
        private Image m_RootImage;
        [SerializeField]
        private TextMeshProUGUI m_SelectSchTitleLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_MyTotalGradeTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_CanReadNumTextMeshProUGUI;
        [SerializeField]
        private ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private Image m_KeySchoolScrollImage;
        [SerializeField]
        private Image m_OrdinarySchoolScrollImage;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private Button m_OrdinaryUniversityButton;
        [SerializeField]
        private Button m_KeyUniversityButton;

        /// <summary>
        /// Every path must exist in the prefab; if Find returns null, the GetComponent call on it
        /// throws. The two buttons under Root/temp are templates that GenerateSchool clones.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_RootImage = Transform.Find("Root").GetComponent<Image>();
            this.m_SelectSchTitleLabelTextMeshProUGUI = Transform.Find("Root/Upper/Title/SelectSchTitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_MyTotalGradeTextMeshProUGUI = Transform.Find("Root/Upper/MyTotalGrade").GetComponent<TextMeshProUGUI>();
            this.m_CanReadNumTextMeshProUGUI = Transform.Find("Root/Upper/CanReadNum").GetComponent<TextMeshProUGUI>();
            this.m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            this.m_KeySchoolScrollImage = Transform.Find("Root/Scroll/Viewport/Content/KeySchoolScroll").GetComponent<Image>();
            this.m_OrdinarySchoolScrollImage = Transform.Find("Root/Scroll/Viewport/Content/OrdinarySchoolScroll").GetComponent<Image>();
            this.m_CloseButton = Transform.Find("Root/Close").GetComponent<Button>();
            this.m_OrdinaryUniversityButton = Transform.Find("Root/temp/OrdinaryUniversity").GetComponent<Button>();
            this.m_KeyUniversityButton = Transform.Find("Root/temp/KeyUniversity").GetComponent<Button>();
        }
        /// <summary>
        /// These sub-group overrides only forward to the base class.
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
        #endregion

        #region 逻辑代码

        /// <summary>
        /// LoadSchools fills this with every university in the database, before any filtering by
        /// level.
        /// </summary>
        private List<University> allUniversity;
        private Dictionary<University, List<Major>> avaliableUniversity;


        /// <summary>
        /// The localized title set here is overwritten by LoadSchools on every open.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_SelectSchTitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.scoreLine]");
            this.m_CloseButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(this.m_CloseButton, () => { CoreHotFix.UI.Close<SelectSchoolPanel>(); }, false);
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The names in this list are passed to the clear as exceptions, so the level label and
            // tip stay while earlier school buttons are removed.
            List<string> exceptClearObj = new List<string>()
            {
                "SchoolLvLabel",
                "SchoolLvTip",
            };
            CustomHelper.ClearChilds(m_KeySchoolScrollImage.transform, exceptClearObj);
            CustomHelper.ClearChilds(m_OrdinarySchoolScrollImage.transform, exceptClearObj);
            LoadSchools();
            await UIAnim.ShowFade(this.GameObject);
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            CustomHelper.ClearAssetsInPlace(this);
        }

        private void LoadSchools()
        {
            // A school is listed only if at least one of its majors is an art major; Find returns
            // null when none match.
            allUniversity = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection.TypedValues<University>();
            List<University> keySchool = allUniversity.FindAll(item => item.Level == EnumUniversityLevel.Key && item.SchoolMajors.Find(o => o.IsArtMajor)!=null);
            GenerateSchool(EnumUniversityLevel.Key, keySchool);
            List<University> ordinarySchool = allUniversity.FindAll(item => item.Level == EnumUniversityLevel.Ordinary && item.SchoolMajors.Find(o => o.IsArtMajor)!=null);
            GenerateSchool(EnumUniversityLevel.Ordinary, ordinarySchool);

            // The grade and count labels are blanked, and the title set in OnInit is replaced.
            m_MyTotalGradeTextMeshProUGUI.text = string.Empty;
            m_CanReadNumTextMeshProUGUI.text = string.Empty;
            m_SelectSchTitleLabelTextMeshProUGUI.text = "请选择报考院校";
        }

        /// <summary>
        /// Builds one level's buttons by cloning that level's template button into its scroll
        /// container. The container is hidden when the list is empty.
        /// </summary>
        private void GenerateSchool(EnumUniversityLevel level, List<University> universities)
        {
            Transform _schoolScroll = null;
            Button _schoolButton = null;
            if (level == EnumUniversityLevel.Key)
            {
                _schoolScroll = m_KeySchoolScrollImage.transform;
                _schoolButton = m_KeyUniversityButton;
                m_KeySchoolScrollImage.gameObject.SetActive(universities.Count > 0);

            }
            if (level == EnumUniversityLevel.Ordinary)
            {
                _schoolScroll = m_OrdinarySchoolScrollImage.transform;
                _schoolButton = m_OrdinaryUniversityButton;
                m_OrdinarySchoolScrollImage.gameObject.SetActive(universities.Count > 0);
            }

            // Returns early for an empty list, and also for a level that is neither Key nor
            // Ordinary, since _schoolScroll then stays null.
            if (universities.Count == 0 || _schoolScroll == null) return;
            Dictionary<University, int> _universityAndScores = new Dictionary<University, int>();

            for (int i = 0; i < universities.Count; i++)
            {
                // Year index 0 is always used here. The first open draws each school's score, and
                // later opens of the same panel instance read it back from UniversityScoreDic.
                int uniScore = GetUniversityScore(universities[i], 0);
                // Add throws if the same University appears twice in the list.
                _universityAndScores.Add(universities[i], uniScore);
            }

            // Scores are sorted ascending and then reversed, so the highest comes first. For
            // example, scores 520, 610 and 580 give buttons in the order 610, 580, 520.
            foreach (var uni in _universityAndScores.OrderBy(item => item.Value).ToDictionary(o => o.Key, p => p.Value).Reverse())
            {
                University uni_ = uni.Key;
                Button _school = GameObject.Instantiate(_schoolButton, _schoolScroll);
                // The emblem load is not awaited, so the button can appear before its sprite
                // arrives.
                CustomHelper.LoadSprite(uni_.Icon, _school.transform.Find("SchoolEmblem").GetComponent<Image>(), new Vector2(85, 85)).Forget();
                _school.transform.Find("SchoolName").GetComponent<TextMeshProUGUI>().text = uni_.Name;
                _school.transform.Find("Score").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.scoreFormat]"), uni.Value);
                _school.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(_school, () =>
                {
                    // uni is a per-iteration copy, so the dialog and its callbacks refer to the
                    // school that was clicked.
                    DialogFactory.Dialog(EnumDialogType.Normal, EnumDialogStyle.Double)
                                 .SetTitle("选择报考院校")
                                 .AddText(string.Format("是否决定选择{0}", uni.Key.Name))
                                 .AddOption(Constant.LocStr.OK, () =>
                                 {
                                     CoreHotFix.UI.Close<SelectSchoolPanel>();
                                     CoreHotFix.UI.Release<SelectSchoolPanel>();
                                     // After the event, the player's art type picks the next step.
                                     // Muscial shows the singing test, any other type except None
                                     // shows the dancing test, and None opens neither.
                                     LifeEventHelper.SeletedArtSchoolEvent(LifePlayer.SelfPlayer, uni.Key.GUID);
                                     //选择院校后进行相应的高考考试界面
                                     if (LifePlayer.SelfPlayer.ArtType == ArtType.Muscial)
                                     {
                                         CustomTipFactory.Show<LifeMiddleExamTip>("Sing", () => { CoreHotFix.UI.Open<SingTestPanel>(OpenMode.TopSwitch); });
                                     }
                                     else if (LifePlayer.SelfPlayer.ArtType != ArtType.None)
                                     {
                                         CustomTipFactory.Show<LifeMiddleExamTip>("Dance", () => { CoreHotFix.UI.Open<DanceTestPanel>(OpenMode.TopSwitch); });
                                     }
                                 })
                                 .AddOption(Constant.LocStr.Cancel)
                                 .Show();
                }, false);
            }
        }

        /// <summary>
        /// Cache of drawn scores, keyed by university, with one list entry per year index.
        /// GetUniversityScore creates it on first use.
        /// </summary>
        private Dictionary<University, List<int>> UniversityScoreDic;
        /// <summary>
        /// Returns the cached score when the school's list already has an entry at yearIndex.
        /// Otherwise it draws a value in the RequiredScore x to y range from the container's
        /// IFixedRandom and records it.
        /// </summary>
        public int GetUniversityScore(University university, int yearIndex)
        {
            if (UniversityScoreDic == null)
            {
                UniversityScoreDic = new Dictionary<University, List<int>> { };
            }
            if (UniversityScoreDic.ContainsKey(university) && yearIndex + 1 <= UniversityScoreDic[university].Count)
            {
                return UniversityScoreDic[university][yearIndex];
            }
            else
            {
                var rand = App.Make<IFixedRandom>();
                int index = rand.Range(university.RequiredScore.x, university.RequiredScore.y);
                // When RecordSchoolScore skips the value because yearIndex is above 2, the drawn
                // score is still returned but not cached, so each such call draws again.
                RecordSchoolScore(university, yearIndex, index);
                return index;
            }
        }

        /// <summary>
        /// Relies on UniversityScoreDic already existing, which GetUniversityScore ensures before
        /// it calls this.
        /// </summary>
        public void RecordSchoolScore(University university, int yearIndex, int score)
        {
            // Only year indexes 0 to 2 are stored, so each list holds at most three scores.
            if (yearIndex > 2) return;
            if (UniversityScoreDic.ContainsKey(university))
            {
                // A missing year is appended at the end of the list, not at yearIndex. For
                // example, a list holding one score, given yearIndex 2, stores the new score at
                // position 1.
                if (yearIndex + 1 > UniversityScoreDic[university].Count)
                {
                    UniversityScoreDic[university].Add(score);
                }
                else
                {
                    // An existing entry at yearIndex is overwritten in place.
                    UniversityScoreDic[university][yearIndex] = score;
                }
            }
            else
            {
                // A new school's list starts with this score at position 0, whatever yearIndex
                // was.
                UniversityScoreDic.Add(university, new List<int>());
                UniversityScoreDic[university].Add(score);
            }
        }
        #endregion
    }
}
