/*
 * Runs one subject's exam page inside an existing panel: it shows up to two single-choice
 * questions, tracks which picks are correct, and drives a countdown that ends the subject on its
 * own. The constructor caches the panel's child widgets, InputInfo builds the questions and wires
 * the bottom button, and StartCountDown starts the timer. Ending a subject, by button or by
 * timeout, stops the timer, adds this subject's correct count to the shared ExamCenter totals and
 * hands the panel to the completion callback. The Integrate subject ends the whole exam instead of
 * moving to the next subject.
 */
using CatLib;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using SecondLife.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Exam
{
    public class ExamEntity
    {
        Transform panel { get; set; }

        Transform root { get; set; }

        Image countDownImage { get; set; }

        TextMeshProUGUI countLabel { get; set; }

        TextMeshProUGUI subjectLabel { get; set; }

        Transform questionArea { get; set; }

        Button bottomBtn { get; set; }

        TextMeshProUGUI bottomBtnLabel { get; set; }

        GameObject SingleSelectQuestion { get; set; }


        EnumExam currentExamType { get; set; }

        EnumSubject currentSubject { get; set; }

        /// <summary>
        /// Maps each question's index to whether the answer chosen last for it is the correct one.
        /// Its entry count is how many questions have an answer.
        /// </summary>
        Dictionary<int, bool> currentSubjectResultDic = null;

        /// <summary>
        /// Receives the panel's GameObject when the subject ends.
        /// </summary>
        System.Action<GameObject> complete;

        /// <summary>
        /// Both handles are kept so StopCountDown can halt the timer early when the player presses
        /// the bottom button.
        /// </summary>
        Coroutine coroutine = null;

        Tweener fillimagTween = null;

        public ExamEntity(Transform transform, EnumExam examType, EnumSubject subject, System.Action<GameObject> callback = null)
        {
            panel = transform;
            root = transform.Find("Root");
            countDownImage = transform.Find("Root/TitleArea/CountDown/FillImg").GetComponent<Image>();
            countLabel = transform.Find("Root/TitleArea/CountDown/time").GetComponent<TextMeshProUGUI>();
            subjectLabel = transform.Find("Root/TitleArea/CountDown/Subject").GetComponent<TextMeshProUGUI>();

            questionArea = transform.Find("Root/QuestionArea");

            bottomBtn = transform.Find("Root/ButtonArea/Button").GetComponent<Button>();
            bottomBtnLabel = transform.Find("Root/ButtonArea/Button/ButtonLabel").GetComponent<TextMeshProUGUI>();

            SingleSelectQuestion = transform.Find("temp/SingleSelectQuestion").gameObject;
            currentExamType = examType;
            currentSubject = subject;
            complete = callback;
        }

        public void InputInfo(List<Question> questions)
        {
            // The button is enabled only when exactly two answers are recorded, so a third
            // question is rejected. With fewer than two, only the countdown can end the subject.
            if (questions.Count > 2)
            {
                throw new System.Exception($"之前默认2个题目，现在是{questions.Count}个题目了");
            }

            // A fresh dictionary per call, so no answers carry over from an earlier call.
            currentSubjectResultDic = new Dictionary<int, bool>();
            subjectLabel.text = GetSubjectTitle();
            ShowQuestion(questions);
            // Clears earlier listeners so one click cannot end the subject twice.
            bottomBtn.onClick.RemoveAllListeners();
            if (currentSubject == EnumSubject.Integrate)
            {
                bottomBtnLabel.text = CoreMain.Loc.GS("[ExamEntity.ExamFinish]");
                CustomHelper.AddListenerWithAudio(bottomBtn, EndAllExam, false);
            }
            else
            {
                bottomBtnLabel.text = CoreMain.Loc.GS("[ExamEntity.NextSubject]");
                CustomHelper.AddListenerWithAudio(bottomBtn, MoveNextSubject, false);
            }
            // Stays disabled until CheckBottomBtnInteractable sees both questions answered.
            bottomBtn.interactable = false;
        }

        void MoveNextSubject()
        {
            StopCountDown();
            RecordSingleSubjectGrade();
            Object.Destroy(panel.gameObject);
            // Object.Destroy is deferred to the end of the frame, so the callback still gets a
            // live GameObject.
            complete?.Invoke(panel.gameObject);
        }


        void EndAllExam()
        {
            StopCountDown();
            RecordSingleSubjectGrade();
            complete?.Invoke(panel.gameObject);
        }

        /// <summary>
        /// The fill image runs linearly from 1 to 0 over the given seconds. When the coroutine
        /// finishes, the subject ends either right away (last is true) or after the player confirms
        /// a dialog. Both routes invoke the button's onClick directly, and UnityEvent.Invoke runs
        /// the listeners even while the button is not interactable.
        /// </summary>
        public void StartCountDown(int seconds, bool last)
        {
            fillimagTween = DOTween.To(value =>
            {
                countDownImage.fillAmount = value;
            }, 1f, 0f, seconds).SetEase(Ease.Linear);
            coroutine = CustomHelper.MonoBridge.StartCoroutine(CountDown(seconds, () =>
             {
                 if (!last)
                 {
                     //显示对话框
                     var dialog = DialogFactory.Dialog(EnumDialogType.Common, EnumDialogStyle.ExamTip);
                     dialog.SetTitle(Constant.LocStr.ExamTip).AddText(CoreMain.Loc.GS("[ExamEntity.WillMoveNextSubject]")).AddOption(Constant.LocStr.OK, () => { bottomBtn.onClick?.Invoke(); }).Show(UI.EnumDialogPriorityType.Interrupt, null, EnumSfxAudio.ChallengeResult);
                 }
                 else
                 {
                     bottomBtn.onClick?.Invoke();
                 }
             }));
        }


        void StopCountDown()
        {
            if (coroutine != null)
            {
                CustomHelper.MonoBridge.StopCoroutine(coroutine);
            }

            // Passing false kills the tween without snapping the fill to its end value.
            fillimagTween?.Kill(false);
        }

        /// <summary>
        /// Counts down to 0 inclusive, waiting one second at each value. For 3 the label shows 3,
        /// 2, 1, 0, and the callback runs after about four seconds.
        /// </summary>
        IEnumerator CountDown(int second, System.Action callback)
        {
            while (second > -1)
            {
                countLabel.text = second.ToString();
                yield return new WaitForSeconds(1f);
                second--;
            }
            CustomHelper.MonoBridge.StopCoroutine(coroutine);
            callback?.Invoke();
        }

        string GetSubjectTitle()
        {
            // Only the four exam subjects have a title. Any other value throws.
            switch (currentSubject)
            {
                case EnumSubject.Chinese:
                    return Constant.LocStr.Chinese;
                case EnumSubject.Math:
                    return Constant.LocStr.Math;
                case EnumSubject.English:
                    return Constant.LocStr.English;
                case EnumSubject.Integrate:
                    return Constant.LocStr.Comprehensive;
                default:
                    throw new System.Exception("高考只考语数外综");
            }
        }

        void ShowQuestion(List<Question> questions)
        {
            for (int i = 0; i < questions.Count; i++)
            {
                var tran = Object.Instantiate(SingleSelectQuestion, questionArea).transform;
                // The question number is 1-based and converted with ArabToChinese before it is put
                // into the localized format.
                tran.Find("QuestionIndexLabel").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[ExamEntity.QuestionIndexFormat]"), CustomHelper.ArabToChinese(i + 1));
                tran.Find("QuestionContent").GetComponent<TextMeshProUGUI>().text = questions[i].Content;
                var btn = tran.Find("SingeSelectButton").GetComponent<Button>();
                // A per-iteration copy, so each question's button callbacks keep their own index.
                var index = i;
                GenerateSingleSelectBtn(questions[i], btn, tran, index);
            }
        }

        /// <summary>
        /// Clones the template button once per answer. The answer at index 0 is always the correct
        /// one: ShowSelectTag scores index 0 as right. The selection lists are captured by every
        /// button of this question, so a pick only affects its own question's highlights.
        /// </summary>
        void GenerateSingleSelectBtn(Question question, Button button, Transform root, int clickQuestionIndex)
        {
            List<GameObject> selectedTags = new List<GameObject>();
            List<GameObject> selectBgTags = new List<GameObject>();
            Transform rightTransform = null;
            for (int i = 0; i < question.Answer.Count; i++)
            {
                var btn = Object.Instantiate(button, root);
                if (i == 0)
                {
                    // Keeps the clone of the correct answer so it can be moved to a random slot
                    // once all clones exist.
                    rightTransform = btn.transform;
                }
                btn.gameObject.SetActive(true);
                var selectTag = btn.transform.Find("Selected").gameObject;
                var selectBgTag = btn.transform.Find("SelectBg").gameObject;
                selectedTags.Add(selectTag);
                selectBgTags.Add(selectBgTag);
                var tagIndex = i;
                btn.transform.Find("Content/Text").GetComponent<TextMeshProUGUI>().text = question.Answer[i];
                btn.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(btn, () =>
                {
                    App.Make<AudioManager>().Play(EnumExamAudio.Select);
                    ShowSelectTag(selectedTags, selectBgTags, tagIndex, clickQuestionIndex);
                }, false);
            }
            RandomRightAnserPos(rightTransform, question.Answer.Count);
        }



        void ShowSelectTag(List<GameObject> tags, List<GameObject> bgTags, int index, int clickQuestionIndex)
        {

            // A repeated pick on the same question overwrites its result, so the count of answered
            // questions never exceeds the number of questions.
            if (currentSubjectResultDic.ContainsKey(clickQuestionIndex))
            {
                currentSubjectResultDic[clickQuestionIndex] = index == 0;
            }
            else
            {
                currentSubjectResultDic.Add(clickQuestionIndex, index == 0);
            }

            CheckBottomBtnInteractable(currentSubjectResultDic.Count);
            // Shows the highlight and background only on the picked option and hides them on the
            // others.
            for (int i = 0; i < tags.Count; i++)
            {
                tags[i].gameObject.SetActive(index == i);
                bgTags[i].gameObject.SetActive(index == i);
            }
        }

        void CheckBottomBtnInteractable(int count)
        {
            // Only an exact count of 2 enables the button. Nothing here disables it again.
            if (count == 2)
            {
                bottomBtn.interactable = true;
            }
        }

        int GetCurrentRightNum()
        {
            int totalRight = 0;
            foreach (var kv in currentSubjectResultDic)
            {
                if (kv.Value)
                {
                    totalRight++;
                }
            }

            return totalRight;
        }

        void RandomRightAnserPos(Transform target, int num)
        {
            // The random slot r counts from 0 among the answers and is printed 1-based in the log.
            // The offset of 3 skips the first three children under the question root.
            var r = App.Make<IFixedRandom>().Range(0, num - 1, true);
            target.SetSiblingIndex(r + 3);
            Debug.Log($"第{r + 1}个是正确答案");
        }

        void RecordSingleSubjectGrade()
        {
            var rightNum = GetCurrentRightNum();
            ExamCenter.TotalRightNum += rightNum;
            // Dictionary.Add throws if this subject already has a grade, so each subject can be
            // recorded only once.
            ExamCenter.SingleSubjectGradeDic.Add(currentSubject, rightNum);
        }
    }
}
