/*
 * Plays one training session for a pet on a screen view and reports how it went. OnOpen reads the
 * pet and training data, starts the training, and listens for a pass/fail flag and for an
 * animation-length event. It then awaits one random training animation, asks the parent to start
 * its sleep countdown and refresh the train window, and closes. The animation-length event starts
 * a seconds:hundredths timer and a dialog that opens once that time has passed; the dialog reports
 * the result from the flag and adds it to the life history.
 */
namespace HotFixUIForm.PetInteractionPanelNS
{
    using Cysharp.Threading.Tasks;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Game.LifeEvent;
    using SecondLife.Game.LifeModel;
    using SecondLife.Game.LifePet;
    using SecondLife.Helper;
    using SecondLife.Model3D;
    using SecondLife.UI;
    using System.Collections.Generic;
    using System.Threading;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityExtension;
    using Wingjoy.Framework.Runtime.HotFix.UI;

    public class TrainScreenUIGroup: UIGroupBase
    {
        #region 字段
        /// <summary>
        /// Models rendered onto the screen image. OnClose recycles their ScreenCamera cameras.
        /// </summary>
        private List<PetModelData> recyclePets = null;
        /// <summary>
        /// Training config, used for the animation choice and the dialog text.
        /// </summary>
        private PetTrain trainConfig = null;
        /// <summary>
        /// Cancels the running timer. It is replaced on each TimeAnim call and cancelled on close.
        /// </summary>
        private CancellationTokenSource timeSource = null;
        /// <summary>
        /// Written by the pet-specific training-fail event. It picks which sentence the dialog
        /// shows.
        /// </summary>
        private bool isTrainSuccess = false;
        #endregion

        [SerializeField]
        private PetInteractionPanel m_Parent;
        [SerializeField]
        private RawImage m_ScreenRawRawImage;
        [SerializeField]
        private RectTransform m_ScreenRawRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_TimeTextMeshProUGUI;

        #region 渲染组生命周期
        /// <summary>
        /// The order matters. The fail listener is registered before TrainPet runs, so a flag
        /// raised during training is caught. The animation-time listener is registered before the
        /// animation plays. The fail listener is removed only after the animation finishes.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a KeyValuePair of pet and training data. Any other type makes the
            // cast null, and reading Value then throws.
            var trainData = userData as KeyValuePair<LifePlayer.PetData, LifePlayer.PetTrainData>?;
            var curPet = trainData.Value.Key;
            var petTrainData = trainData.Value.Value;
            recyclePets = new List<PetModelData>();
            m_TitleLabelTextMeshProUGUI.text = curPet.Name + "的训练日记";
            CustomHelper.AsyncLoadPet(curPet, m_ScreenRawRawImage, recyclePets, EnumPetModelCamera.ScreenCamera).Forget();
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetTrainFailFormat, curPet.GetPetModelKey()), OnPetTrainFail);
            LifePlayer.TrainPet(curPet, petTrainData.PetTrainConfigGUID);
            trainConfig = petTrainData.GetPetTrainConfig();
            var model = await PetModelFactory.GetUIModel(curPet);
            CustomHelper.LifeEventDispatcherRegiter("Pet" + curPet.GetPetModelKey() + "AnimPlayDoneTime", AcceptAnimTime);
            Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.PlayerTrainPetFormat, curPet.GetPetModelKey()));
            // The await holds the window open until the animation ends, then the steps below run
            // and the window closes.
            await model.PlayAnim(CustomHelper.GetRandomElement(trainConfig.TrainAnimList), EnumPetAnimUse.Once, true);
            CustomHelper.LifeEventRemoveAllListeners(string.Format(Constant.UIMsg.PetTrainFailFormat, curPet.GetPetModelKey()));
            m_Parent.StartCountDownForSleep().Forget();
            m_Parent.RefreshTrainWindow();
            Close();
        }

        /// <summary>
        /// Stops the timer and resets its text to 00:00:00 so the next opening starts clean.
        /// </summary>
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            timeSource?.SafeCancel();
            m_TimeTextMeshProUGUI.text = HandleStr(0, 0);
            foreach (var item in recyclePets)
                item.RecycleCamera(EnumPetModelCamera.ScreenCamera);
        }

        /// <summary>
        /// The event passes the animation length in seconds as a boxed float in sender. The same
        /// value drives both the timer and the dialog delay.
        /// </summary>
        private void AcceptAnimTime(object sender, System.EventArgs args)
        {
            TimeAnim((float)sender).Forget();
            DelayShowFailDialog((float)sender).Forget();
        }

        /// <summary>
        /// Counts up in steps of 10 ms, awaited on Update. Each second takes 100 steps, and the
        /// label shows the seconds and hundredths before each step is counted. For example, a time
        /// of 2.7 is floored to 2, so the label runs from 00:00:00 to 00:01:99. Cancelling
        /// timeSource ends the loop.
        /// </summary>
        private async UniTask TimeAnim(float time)
        {
            time = Mathf.FloorToInt(time);
            timeSource?.SafeCancel();
            timeSource = new CancellationTokenSource();
            var secVal = 0;
            var millVal = 0;
            m_TimeTextMeshProUGUI.text = HandleStr(secVal, millVal);
            while (timeSource.CheckRuning() && secVal < time)
            {
                millVal = 0;
                while (millVal < 100)
                {
                    await UniTask.Delay(10, false, PlayerLoopTiming.Update, timeSource.Token);
                    m_TimeTextMeshProUGUI.text = HandleStr(secVal, millVal);
                    millVal++;
                }
                secVal++;
            }
        }

        /// <summary>
        /// Formats a time as "00:SS:HH". For example, 3 and 7 give "00:03:07".
        /// </summary>
        private string HandleStr(int secVal, int millVal)
        {
            return "00:" + HandNumFmt(secVal) + ":" + HandNumFmt(millVal);
        }

        /// <summary>
        /// Pads values below 10 with one leading zero, so 5 becomes "05" and 12 stays "12".
        /// </summary>
        private string HandNumFmt(int val)
        {
            if (val >= 10) return string.Format("{0}", val);
            return string.Format("0{0}", val);
        }

        private void OnPetTrainFail(object sender, System.EventArgs args)
        {
            // sender carries the result flag as a boxed bool.
            isTrainSuccess = (bool)sender;
        }

        /// <summary>
        /// Waits the full time without flooring, so the dialog can show slightly after the timer
        /// stops.
        /// </summary>
        private async UniTask DelayShowFailDialog(float time)
        {
            await UniTask.Delay(System.TimeSpan.FromSeconds(time), false, PlayerLoopTiming.Update);
            // When the flag is false, the sentence describes a poor result; when it is true, a
            // successful one. The name comes from the parent's current pet.
            var desc = "你试图教" + m_Parent.CurPet.Name + trainConfig.Name + (!isTrainSuccess
                ? "，但" + m_Parent.CurPet.Name + "的注意力有些涣散，训练的成效不佳"
                : "，" + m_Parent.CurPet.Name + "学得非常认真，抓住了一些小窍门");
            DialogFactory.Dialog(EnumDialogType.Simple, EnumDialogStyle.System, EnumActivitiesType.None,
                EnumAnimType.None, 0).SetTitle(Constant.LocStr.PetTrain).AddText(desc).Show(EnumDialogPriorityType.Important,
                    sfxAudio: EnumSfxAudio.deny);
            Life.CurrentLife.HistoryRecordAdd(desc, EnumDecsribeStyle.Describe);
        }
        #endregion

        #region 自动构建
        public override void InstallField()
        {
            base.InstallField();
            m_ScreenRawRawImage = Transform.Find("ScreenRoot/ScreenRaw").GetComponent<RawImage>();
            m_ScreenRawRectTransform = Transform.Find("ScreenRoot/ScreenRaw").GetComponent<RectTransform>();
            m_TitleLabelTextMeshProUGUI = Transform.Find("ScreenRoot/TitleRoot/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_TimeTextMeshProUGUI = Transform.Find("ScreenRoot/Time").GetComponent<TextMeshProUGUI>();
        }
        #endregion

        #region 渲染组生命周期
        public override void InitSubUIGroup(object userData) { base.InitSubUIGroup(userData); }
        public override void UpdateSubUIGroup() { base.UpdateSubUIGroup(); }
        public override void OpenSubUIGroup(object userData) { base.OpenSubUIGroup(userData); }
        public override void DisposeSubUIGroup() { base.DisposeSubUIGroup(); }
        #endregion

        public virtual void BindParent(PetInteractionPanel parent) => m_Parent = parent;
    }
}
