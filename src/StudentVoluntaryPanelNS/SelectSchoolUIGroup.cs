/*
 * Lists every university in two scroll sections, key and department level, as buttons ordered by
 * each school's required score, and lets the player pick only those whose requirement they meet.
 * OnOpen clears the old buttons and calls LoadSchools, which reads the university database and the
 * player's available university/major map, then builds each section through GenerateSchool.
 * GenerateSchool gets required scores from the parent panel, adds the art exam score for the
 * player's registered art school, and either disables a button or wires it to open the parent's
 * major selection group. A shared counter totals the selectable schools for the header text.
 */
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.StudentVoluntaryPanelNS
{
	public class SelectSchoolUIGroup : UIGroupBase
	{
		[SerializeField]
		private StudentVoluntaryPanel m_Parent = null;

		[SerializeField]
		private Image m_RootImage = null;

		[SerializeField]
		private TextMeshProUGUI m_SelectSchTitleLabelTextMeshProUGUI = null;

		[SerializeField]
		private TextMeshProUGUI m_MyTotalGradeTextMeshProUGUI = null;

		[SerializeField]
		private TextMeshProUGUI m_CanReadNumTextMeshProUGUI = null;

		[SerializeField]
		private ScrollRect m_ScrollScrollRect = null;

		[SerializeField]
		private Image m_KeySchoolScrollImage = null;

		[SerializeField]
		private Image m_OrdinarySchoolScrollImage = null;

		[SerializeField]
		private Button m_CloseButton = null;

		[SerializeField]
		private Button m_OrdinaryUniversityButton = null;

		[SerializeField]
		private Button m_KeyUniversityButton = null;

		/// <summary>
		/// Every university in the database, reloaded on each open and then split by level.
		/// </summary>
		private List<University> allUniversity = null;

		/// <summary>
		/// Majors the player may choose per university, read when an enabled school button is
		/// clicked to pass that school's majors on.
		/// </summary>
		private Dictionary<University, List<Major>> avaliableUniversity = null;

		/// <summary>
		/// Selectable schools found while building buttons; reset in LoadSchools before both
		/// sections are generated.
		/// </summary>
		private int canreadNum = 0;

		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			m_SelectSchTitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.scoreLine]");
			// Listeners are cleared first so that running init again does not stack extra close
			// handlers.
			m_CloseButton.onClick.RemoveAllListeners();
			m_CloseButton.AddListenerWithAudio(delegate
			{
				Close();
			});
		}

		public override void OnOpen(object userData)
		{
			base.OnOpen(userData);

            List<string> hasChildNames = new List<string>
            {
                "SchoolLvLabel",
                "SchoolLvTip",
            };

			// Removes buttons left from the last open so they are not duplicated, keeping the
			// named label and tip children of each section.
			m_KeySchoolScrollImage.transform.ClearChilds(hasChildNames);
			m_OrdinarySchoolScrollImage.transform.ClearChilds(hasChildNames);
			LoadSchools();
		}

		private void LoadSchools()
		{
			allUniversity = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection.TypedValues<University>();
			avaliableUniversity = DatabaseSet.GetAvailableUniversityAndMajors(LifePlayer.SelfPlayer);
			m_MyTotalGradeTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.myScoreFormat]"), LifePlayer.SelfPlayer.HighScoreSum);
			// The counter must be zeroed before both GenerateSchool calls, because each call adds
			// to it and the total is shown only after both finish.
			canreadNum = 0;
			List<University> keyUniList = allUniversity.FindAll((University item) => item.Level == EnumUniversityLevel.Key);
			GenerateSchool(EnumUniversityLevel.Key, keyUniList);
			List<University> ordinaryUniList = allUniversity.FindAll((University item) => item.Level == EnumUniversityLevel.Department);
			GenerateSchool(EnumUniversityLevel.Department, ordinaryUniList);
			m_CanReadNumTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.canReadSchoolFormat]"), canreadNum);
		}

		/// <summary>
		/// Only Key and Department levels map to a container and template; any other level leaves
		/// trans null and returns without creating anything.
		/// </summary>
		private void GenerateSchool(EnumUniversityLevel level, List<University> universities)
		{
			Transform trans = null;
			Button prefab = null;
			if (level == EnumUniversityLevel.Key)
			{
				trans = m_KeySchoolScrollImage.transform;
				prefab = m_KeyUniversityButton;
				// An empty list hides the whole section rather than showing an empty header.
				m_KeySchoolScrollImage.gameObject.SetActive(universities.Count > 0);
			}
			if (level == EnumUniversityLevel.Department)
			{
				trans = m_OrdinarySchoolScrollImage.transform;
				prefab = m_OrdinaryUniversityButton;
				m_OrdinarySchoolScrollImage.gameObject.SetActive(universities.Count > 0);
			}
			if (universities.Count == 0 || trans == null)
			{
				return;
			}
			Dictionary<University, int> scoreDic = new Dictionary<University, int>();
			for (var i = 0; i < universities.Count; i++)
			{
                var highestScore = m_Parent.GetUniversityScore(universities[i]);
                scoreDic.Add(universities[i], highestScore);
			}
			// Sorts ascending by required score and then reverses, so buttons are created with the
			// highest requirement first; with equal scores, the stable sort followed by the
			// reverse lists them in reverse input order.
			foreach (var uni in scoreDic.OrderBy(item => item.Value).ToDictionary(o => o.Key, p => p.Value).Reverse())
			{
				// Declared inside the loop, so each click handler captures its own university and
				// not the last one processed.
				University currentUniversity = uni.Key;
				var button = UnityEngine.Object.Instantiate(prefab, trans);
				CustomHelper.LoadSprite(currentUniversity.Icon, button.transform.Find("SchoolEmblem").GetComponent<Image>(), new Vector2?(new Vector2(85f, 85f)), null, default(System.Threading.CancellationToken), m_Parent).Forget();
				button.transform.Find("SchoolName").GetComponent<TextMeshProUGUI>().text = currentUniversity.Name;
				button.transform.Find("Score").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[SelectSchoolUIGroupLogic.scoreFormat]"), uni.Value);
				var selfPlayerHighestGrade = LifePlayer.SelfPlayer.HighScoreSum;
				// For the player's registered art school only, the art exam score is added to the
				// total and the name gets a fixed suffix. Example: 600 total plus 30 art against a
				// 620 requirement gives 630, so the button stays enabled.
				if (LifePlayer.SelfPlayer.ArtSchoolGuid == uni.Key.GUID)
				{
					selfPlayerHighestGrade += LifePlayer.SelfPlayer.ArtExamSroce;
					var school = button.transform.Find("SchoolName").GetComponent<TextMeshProUGUI>();
					school.text += "(报考院校)";
					button.transform.Find("ArtScore").gameObject.SetActive(true);
					button.transform.Find("ArtScore/ArtExtra").GetComponent<TextMeshProUGUI>().text = $"艺考+{LifePlayer.SelfPlayer.ArtExamSroce}分";
				}
				// Below the requirement, the score is recoloured and the button disabled, and the
				// school is not counted as selectable.
				if (selfPlayerHighestGrade < uni.Value)
				{
					button.transform.Find("Score").GetComponent<TextMeshProUGUI>().color = ConstantVariable.Constant.Color.NotAttachRequireScoreColor;
					button.enabled = false;
				}
				else
				{
					canreadNum++;
					button.onClick.RemoveAllListeners();
					button.AddListenerWithAudio(delegate
					{
						// Opens major selection with this university and its majors from the
						// available map, then closes this group.
						m_Parent.m_SelectMajorUIGroup.Open(new KeyValuePair<University, List<Major>>(currentUniversity, avaliableUniversity[currentUniversity]));
						Close();
					});
				}
			}

		}

		public override void InstallField()
		{
			base.InstallField();
			// Rebinds every serialized reference by hierarchy path, so renaming a child object
			// breaks the matching lookup; the two university templates live under Root/temp.
			m_RootImage = this.Transform.Find("Root").GetComponent<Image>();
			m_SelectSchTitleLabelTextMeshProUGUI = this.Transform.Find("Root/Upper/Title/SelectSchTitleLabel").GetComponent<TextMeshProUGUI>();
			m_MyTotalGradeTextMeshProUGUI = this.Transform.Find("Root/Upper/MyTotalGrade").GetComponent<TextMeshProUGUI>();
			m_CanReadNumTextMeshProUGUI = this.Transform.Find("Root/Upper/CanReadNum").GetComponent<TextMeshProUGUI>();
			m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
			m_KeySchoolScrollImage = this.Transform.Find("Root/Scroll/Viewport/Content/KeySchoolScroll").GetComponent<Image>();
			m_OrdinarySchoolScrollImage = this.Transform.Find("Root/Scroll/Viewport/Content/OrdinarySchoolScroll").GetComponent<Image>();
			m_CloseButton = this.Transform.Find("Root/Close").GetComponent<Button>();
			m_OrdinaryUniversityButton = this.Transform.Find("Root/temp/OrdinaryUniversity").GetComponent<Button>();
			m_KeyUniversityButton = this.Transform.Find("Root/temp/KeyUniversity").GetComponent<Button>();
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
		/// GenerateSchool depends on the parent set here to get required scores, own sprite loads
		/// and reach the major selection group.
		/// </summary>
		public virtual void BindParent(StudentVoluntaryPanel parent)
		{
			m_Parent = parent;
		}
	}
}
