/*
 * Drives the student application form, where the player picks a university and a major, and the
 * chosen major's tuition fee is derived and kept for the current life. Five sub-groups (grades,
 * procedure, school, major and payway) are created and bound to prefab children in InstallField,
 * and every lifecycle call is then forwarded to them. The procedure group is updated through the
 * selection property setters. Each OnOpen clears the selections, while per-university admission
 * scores are drawn at random and cached in memory by year index for as long as the form instance
 * lives.
 */
using System;
using System.Collections.Generic;
using SecondLife.Game.LifeCareer;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using CatLib;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;
using Cysharp.Threading.Tasks;
using SecondLife.Definition.ConstantVariable;
using HotFixUIForm.StudentVoluntaryPanelNS;

namespace HotFixUIForm
{
    public class StudentVoluntaryPanel : Wingjoy.Framework.Runtime.HotFix.UI.UIFormBase
    {
        #region 数据部分
        
        // 学校分数缓存dic, 每一年让学校换一次分数
        private Dictionary<University, List<int>> UniversityScoreDic;

        /// <summary>
        /// Writing this field directly skips the procedure button update that the
        /// CurChooseUniversity setter performs.
        /// </summary>
        public University _curChooseUniversity;

        public University CurChooseUniversity
        {
            get => _curChooseUniversity;
            set
            {
                _curChooseUniversity = value;
                // Also called with null, since OnOpen resets the selection.
                m_ProcedureUIGroup.ChangeSchoolButton(value);
            }
        }
        
        private Major _curChooseMajor;

        public Major CurChooseMajor
        {
            get => _curChooseMajor;

            set
            {
                _curChooseMajor = value;

                m_ProcedureUIGroup.ChangeMajorButton(value);
                // nulllable
                if (_curChooseMajor != null)
                {
                    // Assigning null leaves UniversityFee at its previous value, since only a
                    // non-null major recomputes it.
                    UniversityFee = GetFeeForMajor(_curChooseMajor);
                }
            }
        }

        /// <summary>
        /// get or generate the cached Fee for a Fixed Major
        /// </summary>
        public long GetFeeForMajor(Major major)
        {
            // Requires CurChooseUniversity to be set, since its Name is part of the key; for
            // example, university A and major B give the key A_B_Fee.
            var key = CurChooseUniversity.Name + "_" + major.Name + "_Fee";
            var cachdata = Life.CurrentLife.GetTriggerBehaviorUserData(key);
            if (cachdata!=null)
            {
                // The fee was stored as a string through TriggerBehavior, so it is parsed back
                // here; the same university and major keep one fee for the whole life.
                return long.Parse((string)cachdata);
            }
            
            // Only the first request for a pair computes the fee from the major's tuition cost and
            // records it under the key.
            var line = major.AnnualTuitionCost.GetMedicinePrice();
            Life.CurrentLife.TriggerBehavior(key, line.ToString());
            
            return line;
        }
        /// <summary>
        /// Set only by the CurChooseMajor setter.
        /// </summary>
        public long UniversityFee { get; private set; }

        #endregion

        #region UI界面部分

        [SerializeField]
        private GradesUIGroup m_GradesUIGroup;
        [SerializeField]
        public ProcedureUIGroup m_ProcedureUIGroup;
        [SerializeField]
        public SelectSchoolUIGroup m_SelectSchoolUIGroup;
        [SerializeField]
        public SelectMajorUIGroup m_SelectMajorUIGroup;
        [SerializeField]
        public SelectPaywayUIGroup m_SelectPaywayUIGroup;
        
        [SerializeField]
        private TextMeshProUGUI m_TitleContentTextMeshProUGUI;

        [SerializeField]
        private TextMeshProUGUI m_MidTitleLabelTextMeshProUGUI;
        
        [SerializeField]
        private TextMeshProUGUI m_WriteMajorContentTextMeshProUGUI;
        
        #endregion

        #region unity 生命周期函数
        
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleContentTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[StudentVoluntaryPanelLogic.voluntarySystemFormat]"), LifePlayer.SelfPlayer.CurrentRegion.GetRegionDesc(), LifePlayer.SelfPlayer.CurrentCityDefinition.Name);
            m_MidTitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentVoluntaryPanelLogic.writeVoluntary]");
            m_WriteMajorContentTextMeshProUGUI.text = CoreMain.Loc.GS("[StudentVoluntaryPanelLogic.writeSchoolAndMajor]");
        }
        
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_GradesUIGroup.RefreshGrades();
            // 初始化数据
            CurChooseUniversity = null;
            // The university is cleared first; clearing the major skips the fee lookup, so no
            // university is needed at that point.
            CurChooseMajor = null;
            m_ProcedureUIGroup.ResetProcedure();
            m_ProcedureUIGroup.UpdateNextStepImage();

            // Runs after the data reset, so the form fades in already showing an empty selection.
            await UIAnim.ShowFade(GameObject, null, false, false, true);
        }

        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            this.ClearAssetsInPlace();
        }

        
        #endregion


        #region EventCallBack

        //学校专业选择完成回调
        public void SchoolMajorComplete(KeyValuePair<University, Major> data)
        {
            // The university is assigned before the major because the major setter builds the fee
            // key from CurChooseUniversity.
            CurChooseUniversity = data.Key;
            CurChooseMajor = data.Value;
        }
        
        public void ChangeMahorChoose(Major major)
        {
            CurChooseMajor = major;
        }

        #endregion


        #region public method

        /// <summary>
        /// 记录学校某一年的分数，只记录前三年
        /// </summary>
        /// <param name="university"></param>
        /// <param name="yearIndex"></param>
        /// <param name="score"></param>
        public void RecordSchoolScore(University university, int yearIndex, int score)
        {
            // Relies on UniversityScoreDic already existing, which GetUniversityScore ensures
            // before calling this. Only year indexes 0 to 2 are stored; a call for index 3 or more
            // is ignored, so GetUniversityScore draws a new score for it every time.
            if (yearIndex > 2)
            {
                return;
            }
            // 记录当前年份的分数
            if (UniversityScoreDic.ContainsKey(university))
            {
                // 索引越界时直接添加
                if (yearIndex + 1 > UniversityScoreDic[university].Count)
                {
                    // The score is appended, not placed at yearIndex: with one stored score and
                    // yearIndex 2, it lands at index 1.
                    UniversityScoreDic[university].Add(score);
                }
                else
                {
                    UniversityScoreDic[university][yearIndex] = score;
                }
            }
            else
            {
                // 创建新条目并直接添加score
                UniversityScoreDic.Add(university, new List<int>());
                // A new university's first score sits at index 0 whatever yearIndex was, so a
                // later request for index 2 finds one entry, draws again and appends.
                UniversityScoreDic[university].Add(score);
            }
        }

        // get UniversityInfo
        // Lazyy Initialize
        public int GetUniversityScore(University university, int yearIndex = 0)
        {
            // Created on first use; nothing in this class clears it, so cached scores survive
            // later opens of the same form instance.
            UniversityScoreDic ??= new Dictionary<University, List<int>>();

            if (UniversityScoreDic.ContainsKey(university) && yearIndex + 1 <= UniversityScoreDic[university].Count)
            {
                return UniversityScoreDic[university][yearIndex];
            }

            // On a cache miss, a score is drawn from the IFixedRandom service within the
            // university's RequiredScore x to y range and recorded before it is returned.
            var score = App.Make<IFixedRandom>().Range(university.RequiredScore.x, university.RequiredScore.y);
            RecordSchoolScore(university, yearIndex, score);
            return score;
        }
        #endregion

        #region 控件绑定
        public override void InstallField()
        {
            base.InstallField();
            m_GradesUIGroup = new GradesUIGroup();
            // Each path must exist under the form's transform, since the Find result is used
            // immediately.
            m_GradesUIGroup.BindGameObject(Transform.Find("mainBg/Grades").gameObject);
            m_GradesUIGroup.BindParent(this);
            
            m_ProcedureUIGroup = new ProcedureUIGroup();
            m_ProcedureUIGroup.BindGameObject(Transform.Find("mainBg/Procedure").gameObject);
            m_ProcedureUIGroup.BindParent(this);
            
            m_SelectSchoolUIGroup = new SelectSchoolUIGroup();
            m_SelectSchoolUIGroup.BindGameObject(Transform.Find("mainBg/SelectSchool").gameObject);
            m_SelectSchoolUIGroup.BindParent(this);
            
            m_SelectMajorUIGroup = new SelectMajorUIGroup();
            m_SelectMajorUIGroup.BindGameObject(Transform.Find("mainBg/SelectMajor").gameObject);
            m_SelectMajorUIGroup.BindParent(this);
            
            m_SelectPaywayUIGroup = new SelectPaywayUIGroup();
            m_SelectPaywayUIGroup.BindGameObject(Transform.Find("mainBg/SelectPayway").gameObject);
            m_SelectPaywayUIGroup.BindParent(this);
            
            m_TitleContentTextMeshProUGUI = Transform.Find("mainBg/TitleContent").GetComponent<TextMeshProUGUI>();
            m_MidTitleLabelTextMeshProUGUI = Transform.Find("mainBg/MidTitle/MidTitleLabel").GetComponent<TextMeshProUGUI>();
            m_WriteMajorContentTextMeshProUGUI = Transform.Find("mainBg/WriteMajorContent").GetComponent<TextMeshProUGUI>();
        }

        #endregion

        #region 原生生命周期
        
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            // Relies on InstallField having created the five groups; each lifecycle forwarder
            // below calls them in the same order.
            m_GradesUIGroup.OnInit(userData);
            m_ProcedureUIGroup.OnInit(userData);
            m_SelectSchoolUIGroup.OnInit(userData);
            m_SelectMajorUIGroup.OnInit(userData);
            m_SelectPaywayUIGroup.OnInit(userData);
        }
        
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_GradesUIGroup.OnUpdate();
            m_ProcedureUIGroup.OnUpdate();
            m_SelectSchoolUIGroup.OnUpdate();
            m_SelectMajorUIGroup.OnUpdate();
            m_SelectPaywayUIGroup.OnUpdate();
        }
        
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_GradesUIGroup.OnFormOpen(userData);
            m_ProcedureUIGroup.OnFormOpen(userData);
            m_SelectSchoolUIGroup.OnFormOpen(userData);
            m_SelectMajorUIGroup.OnFormOpen(userData);
            m_SelectPaywayUIGroup.OnFormOpen(userData);
        }
        
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_GradesUIGroup.Release();
            m_ProcedureUIGroup.Release();
            m_SelectSchoolUIGroup.Release();
            m_SelectMajorUIGroup.Release();
            m_SelectPaywayUIGroup.Release();
        }
        
        #endregion
        
    }
}
