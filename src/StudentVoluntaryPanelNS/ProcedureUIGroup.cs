/*
 * Drives the step buttons of the voluntary-application flow: pick a school, then a major, then a
 * payment way, plus a button that skips the whole flow. Step clicks open the parent's selection
 * sub-groups. ChangeSchoolButton and ChangeMajorButton update the labels and unlock the next
 * button. UpdateNextStepImage reads the parent's current university and major and shows the
 * NextStep marker on exactly one of the three buttons. InstallField must run before OnInit, and
 * BindParent before any step click or state update, because those read m_Parent.
 */
namespace HotFixUIForm.StudentVoluntaryPanelNS
{
    /// <summary>
    /// 选择UI
    /// </summary>
    public class ProcedureUIGroup : Wingjoy.Framework.Runtime.HotFix.UI.UIGroupBase
    {
        [UnityEngine.SerializeField]
        private StudentVoluntaryPanel m_Parent;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_ChoooseButton;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_ChoooseLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_MajorChooseButton;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_MajorChooseLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_ChoosePayWayButton;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_ChoosePayWayLabelTextMeshProUGUI;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Button m_LetMeThinkButton;
        [UnityEngine.SerializeField]
        private TMPro.TextMeshProUGUI m_LetMeThinkLabelTextMeshProUGUI;

        /// <summary>
        /// Each button's listeners are cleared before one is added, so running OnInit again does
        /// not stack duplicate click handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            m_ChoooseButton.onClick.RemoveAllListeners();
            SecondLife.Helper.CustomHelper.AddListenerWithAudio(m_ChoooseButton, OnChooseBtnClick);

            m_MajorChooseButton.onClick.RemoveAllListeners();
            SecondLife.Helper.CustomHelper.AddListenerWithAudio(m_MajorChooseButton, OnMajorChooseClick);

            m_ChoosePayWayButton.onClick.RemoveAllListeners();
            SecondLife.Helper.CustomHelper.AddListenerWithAudio(m_ChoosePayWayButton, OnChooosePaywayBtnClick);

            m_LetMeThinkButton.onClick.RemoveAllListeners();
            // The skip button's label is set from a constant string rather than looked up through
            // Loc.GS.
            m_LetMeThinkLabelTextMeshProUGUI.text = SecondLife.Definition.ConstantVariable.Constant.LocStr.LetMeThink;
            // Skip path: it records the outcome with no university or major, fee way None and
            // amount 0, raises HideHighExam, asks for the identity button to refresh, and stops
            // the background music. It then closes every UI and reopens the main screens.
            SecondLife.Helper.CustomHelper.AddListenerWithAudio(m_LetMeThinkButton, () =>
            {
                SecondLife.Exam.ExamCenter.HandleStudentVoluntary(true, null, null, SecondLife.API.EnumUniversityFeePayway.None, 0);
                CatLib.App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise(SecondLife.Systems.LifeSpecialSystem.HideHighExam, null, null);

                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");

                CatLib.App.Make<SecondLife.Game.LifeAudio.AudioManager>().StopBGMusic();
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.CloseAll(true);
                // MainCanvasPanel is requested inside TopInfoPanel's open callback, so it is
                // opened only after that callback fires and not at the same moment.
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<TopInfoPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.Cover, null, infoPanel =>
                {
                    Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<MainCanvasPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
                });
            });
        }

        /// <summary>
        /// 重置志愿选择状态
        /// </summary>
        public void ResetProcedure() 
        {
            // Only the major and payment buttons are locked here. The school button is left as it
            // was, so the flow restarts at choosing a school.
            m_MajorChooseButton.interactable = false;
            m_ChoosePayWayButton.interactable = false;
        }
        /// <summary>
        /// 更改学校选择状态
        /// </summary>
        /// <param name="university"></param>
        public void ChangeSchoolButton(SecondLife.Game.LifeCareer.University university)
        {
            // The major button is unlocked only while a school is set. The payment button is not
            // touched here and keeps whatever state ChangeMajorButton last gave it.
            m_MajorChooseButton.interactable = university != null;
            if (university != null)
            {
                m_ChoooseLabelTextMeshProUGUI.text = university.Name;
                UpdateNextStepImage();
            }
            else
            {
                // A null university puts the localized choose-school prompt back on the label.
                m_ChoooseLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ProcedureUIGroupLogic.chooseSchool]");
                UpdateNextStepImage();
            }
        }
        /// <summary>
        /// 更改选专业选择状态
        /// </summary>
        /// <param name="major"></param>
        public void ChangeMajorButton(SecondLife.Game.LifeCareer.Major major)
        {
            // Works like ChangeSchoolButton, one step later: a major unlocks the payment button
            // and shows the major's name, and null locks it again and restores the prompt.
            if (major != null)
            {
                m_ChoosePayWayButton.interactable = true;
                m_MajorChooseLabelTextMeshProUGUI.text = major.Name;
                UpdateNextStepImage();
            }
            else
            {
                m_ChoosePayWayButton.interactable = false;
                m_MajorChooseLabelTextMeshProUGUI.text = Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ProcedureUIGroupLogic.chooseMajor]");
                UpdateNextStepImage();
            }
        }
        public void UpdateNextStepImage() 
        {
             // The markers follow the parent's stored state, not the argument the Change methods
             // received, so the parent must store the new choice before calling them. For example,
             // with a school set and no major, only the MajorChoose marker shows. Each button
             // needs a child named NextStep.
             m_ChoooseButton.transform.Find("NextStep").gameObject.SetActive(m_Parent._curChooseUniversity == null);
             m_MajorChooseButton.transform.Find("NextStep").gameObject.SetActive(m_Parent._curChooseUniversity != null && m_Parent.CurChooseMajor == null);
             m_ChoosePayWayButton.transform.Find("NextStep").gameObject.SetActive(m_Parent._curChooseUniversity != null && m_Parent.CurChooseMajor != null);
        }
        /// <summary>
        /// 点击了选择学校的交互按钮
        /// </summary>
        private void OnChooseBtnClick()
        {
            // Opens the parent's school selection group.
            m_Parent.m_SelectSchoolUIGroup.Open();
        }
        /// <summary>
        /// 点击了选择专业的交互按钮
        /// </summary>
        private void OnMajorChooseClick()
        {
            // Opens the parent's major selection group. That group reuses its previous school and
            // major list when it is opened without user data.
            m_Parent.m_SelectMajorUIGroup.Open();
        }

        /// <summary>
        /// 点击了选择付款方式的交互按钮
        /// </summary>
        private void OnChooosePaywayBtnClick()
        {
            // Opens the parent's payment-way selection group.
            m_Parent.m_SelectPaywayUIGroup.Open();
        }

        /// <summary>
        /// Label paths are nested under their buttons, for example Chooose/ChoooseLabel, and must
        /// match the prefab hierarchy exactly, including the spelling used here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoooseButton = Transform.Find("Chooose").GetComponent<UnityEngine.UI.Button>();
            m_ChoooseLabelTextMeshProUGUI = Transform.Find("Chooose/ChoooseLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_MajorChooseButton = Transform.Find("MajorChoose").GetComponent<UnityEngine.UI.Button>();
            m_MajorChooseLabelTextMeshProUGUI = Transform.Find("MajorChoose/MajorChooseLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_ChoosePayWayButton = Transform.Find("ChoosePayWay").GetComponent<UnityEngine.UI.Button>();
            m_ChoosePayWayLabelTextMeshProUGUI = Transform.Find("ChoosePayWay/ChoosePayWayLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_LetMeThinkButton = Transform.Find("LetMeThink").GetComponent<UnityEngine.UI.Button>();
            m_LetMeThinkLabelTextMeshProUGUI = Transform.Find("LetMeThink/LetMeThinkLabel").GetComponent<TMPro.TextMeshProUGUI>();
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
        /// Must be called before a step button is clicked or any of the Change or
        /// UpdateNextStepImage methods runs, because they all dereference m_Parent.
        /// </summary>
        public virtual void BindParent(StudentVoluntaryPanel parent)
        {
            m_Parent = parent;
        }
    }
}
