/*
 * Shows a clock whose hands follow the real time and, on a click, rewinds them at growing speed
 * while the next panels load, then plays a text, blur and smoke sequence before opening the main
 * UI. OnInit starts a one-second clock loop and wires the click to OnNewLifeBtnClick. That handler
 * stops the clock, starts the rewind, waits for both a fixed delay and loading, then closes and
 * releases this panel and opens TopInfoPanel followed by MainCanvasPanel. One static token source
 * is shared by every loop, and several methods replace it, so a Cancel reaches only the loop
 * holding the current instance.
 */
using CatLib;
using CatLib.Container;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using static Wingjoy.Framework.Runtime.HotFix.CoreHotFix;


namespace HotFixUIForm
{
    public class NewLifePanel : UIFormBase 
    {
        LifePlayer lifePlayer;

        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// Replaced by HandleTimeUpdate, StartNewAnim and BlurEffect. A Cancel therefore stops only
        /// the loop that was started with the instance stored at that moment.
        /// </summary>
        static CancellationTokenSource cancelTimeUpdate;

        Animator animator;

        GameObject NewLifeEffectObj;

        GameObject NewLifeDesc;

        AudioManager audioManager;

        Button bgBtn;


        /// <summary>
        /// Callers cannot await this. The repository flush is awaited after the history records are
        /// flushed. The event-store save runs last, and is skipped when the store is not a
        /// SQLLiteEventStore.
        /// </summary>
        public async void StartNewLife()
        {
            MessageBus.SendCommand(new SecondLife.Commands.CommandCreateNewLife());

            Life.CurrentLife.FlushHistoryRecords();

            await Repository.Flush();

            (App.Make<IEventStore>() as SQLLiteEventStore)?.SaveWorldForRestore();

        }

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            audioManager = App.Make<AudioManager>();

            // HandleTimeUpdate plays audio before its first await, so audioManager must already be
            // set.
            HandleTimeUpdate();


            animator = GameObject.GetComponent<Animator>();
            bgBtn = GameObject.GetComponent<Button>();
            // Clearing old listeners first keeps the click handler from being registered twice.
            bgBtn.onClick.RemoveAllListeners();
            bgBtn.onClick.AddListener(OnNewLifeBtnClick);

        }

        /// <summary>
        /// Uses 6 degrees per second or minute and 30 per hour, with negative angles so the hands
        /// turn clockwise. For 3:30:00 the minute hand is at -180 and the hour hand at (3+0.5)*-30
        /// = -105. The second hand uses whole seconds, so it jumps.
        /// </summary>
        void TimeShow(System.DateTime time)
        {
            int sencond = time.Second * -6;
            m_SecondRectTransform.rotation = Quaternion.Euler(0, 0, sencond);

            float min = (time.Minute + (time.Second / 60f)) * -6;
            m_MinRectTransform.rotation = Quaternion.Euler(0, 0, min);

            float hour = (time.Hour + (time.Minute / 60f)) * -30;
            m_HourRectTransform.rotation = Quaternion.Euler(0, 0, hour);
        }

        /// <summary>
        /// OnNewLifeBtnClick has already cancelled the clock's source, so it is disposed and
        /// replaced for this loop.
        /// </summary>
        async UniTask StartNewAnim()
        {
            cancelTimeUpdate.Dispose();
            cancelTimeUpdate = new CancellationTokenSource();
            var date = System.DateTime.Now;
            int speed = 1;
            int times = 0;
            while ((await UniTask.WaitForEndOfFrame(cancelTimeUpdate.Token).SuppressCancellationThrow()) == false)
            {
                date -= TimeSpan.FromSeconds(speed);
                // Frames 1–30 step back 1 second each, frames 31–60 step back 2 seconds, and so
                // on, doubling every 30 frames.
                if (++times % 30 == 0)
                {
                    speed = speed *= 2;
                }
                TimeShow(date);
            }
        }

        /// <summary>
        /// loadEnd is set only in MainCanvasPanel's load callback, which runs inside TopInfoPanel's
        /// callback. The wait therefore covers both loads in turn, alongside the effect and model
        /// preloads.
        /// </summary>
        async UniTask LoadPanel()
        {
            bool loadEnd = false;
            UI.Load<TopInfoPanel>(null, (TopInfoPanel panel) =>
            {
                UI.Load<MainCanvasPanel>(null, (p) =>
                {
                    loadEnd = true;
                });
            });

            await UniTask.WhenAll(PreloadEffect(), PreloadPlayer(), UniTask.WaitUntil(() => loadEnd));

        }

        async UniTask PreloadEffect()
        {
            var effect = await TransitonHelper.PreLoadEffectInstance(TransitonHelper.EnumTransitonEffect.烟雾5);
            NewLifeEffectObj = effect;
            // NewLifeEffect reads this field and NewLifeEffectObj, so it must start only after
            // LoadPanel has finished.
            NewLifeDesc = CustomHelper.MonoBridge.UIEffectRoot.Find("LifeDescObject").gameObject;
        }

        async UniTask PreloadPlayer()
        {
            await ModelFactory.GetUIModel(LifePlayer.SelfPlayer);
        }

        async void OnNewLifeBtnClick()
        {
            bgBtn.onClick.RemoveAllListeners();
            cancelTimeUpdate.Cancel();
            audioManager.Stop(EnumNewLifeAudio.NewlifeTime);
            audioManager.Play(EnumNewLifeAudio.NewlifeStart);
            StartNewAnim().Forget();
            animator.SetBool("NewLife", true);

            // The rewind lasts at least 3900 ms even if loading ends sooner.
            await UniTask.WhenAll(UniTask.Delay(3900), LoadPanel());

            // Stops StartNewAnim's loop.
            cancelTimeUpdate.Cancel();

            UI.Close<NewLifePanel>();
            NewLifeEffect().Forget();

            // NewLifeEffect keeps running after the release below, using the fields set during
            // preload.
            await UniTask.Delay(300);

            UI.Release(this);

            // MainCanvasPanel is opened from TopInfoPanel's callback, so it opens after
            // TopInfoPanel.
            UI.Open<TopInfoPanel>(OpenMode.Cover, null, (op) => 
            {
                UI.Open<MainCanvasPanel>(OpenMode.Cover);
            });

        }

        public async UniTask NewLifeEffect()
        {
            var desc = SecondLife.Game.LifeDatabase.DatabaseSet.GetDatabase<DescriptionDatabase>();

            TextMeshProUGUI text = NewLifeDesc.transform.Find("Desc").GetComponent<TextMeshProUGUI>();
            var group = NewLifeDesc.GetComponent<CanvasGroup>();

            group.alpha = 0;

            text.text = desc.StartNewLifeDescList.GetRandomElement();
            text.alpha = 0;

            NewLifeDesc.SetActive(true);
            // The group fade is not awaited and runs during the 0.5 s text fade. About 2.5 s pass
            // before the sound plays.
            group.DOFade(1, 0.2f);
            await text.DOFade(1, 0.5f);
            await UniTask.Delay(1500);
            await text.DOFade(0, 0.5f);

            audioManager.Play(EnumSfxAudio.NewLifeStart);

            // Not awaited. BlurEffect installs a new token source, which the transition callback
            // later cancels to end the blur.
            BlurEffect();

            TransitonHelper.PlayTransition(TransitonHelper.EnumTransitonEffect.烟雾5, NewLifeEffectObj, null, async (obj) =>
            {
                cancelTimeUpdate.Cancel();

                audioManager.PlayBGMusic();

                CustomHelper.LifeEventDispatcherRaiseEvent("ShowDialogFamilyPet", null, null);

                // The sign check finishes before SignPanel opens.
                await App.Make<SecondLife.Data.DailySign.DailySignCenter>().CheckShowSign();

                UI.Open<SignPanel>(OpenMode.Cover, null);
            }).Forget();

            await UniTask.Delay(200);
            NewLifeDesc.SetActive(false);
        }

        async static void BlurEffect()
        {
            cancelTimeUpdate = new CancellationTokenSource();
            var volumeObj = App.Make<MonoBridge>().GlobalVolume;
            volumeObj.SetActive(true);

            var dof = (volumeObj.GetComponent<Volume>().profile.components[0] as DepthOfField);

            // Focal length drops by 0.04 per frame, so going from 10 down to 1 takes about 225
            // frames unless cancelled.
            while (dof.focalLength.value > 1)
            {
                dof.focalLength.value -= 0.04f;

                if ((await UniTask.WaitForEndOfFrame(cancelTimeUpdate.Token).SuppressCancellationThrow()))
                {
                    break;
                }
            }

            // Reset to 10 whatever the starting value was, both after the loop and after
            // cancellation.
            dof.focalLength.value = 10;

            volumeObj.SetActive(false);
        }


        async void HandleTimeUpdate()
        {
            cancelTimeUpdate = new CancellationTokenSource();
            audioManager.Play(EnumNewLifeAudio.NewlifeTime);
            // Ticks once a second on Update timing. The hands first move one second after opening.
            while (await UniTask.Delay(1000, false, PlayerLoopTiming.Update, cancelTimeUpdate.Token).SuppressCancellationThrow() == false)
            {
                TimeShow(System.DateTime.Now);
            }
        }


        [SerializeField]
        RectTransform m_MinRectTransform;
        [SerializeField]
        RectTransform m_SecondRectTransform;
        [SerializeField]
        RectTransform m_HourRectTransform;

        /// <summary>
        /// TimeShow rotates these three transforms, so the child paths must exist before the clock
        /// loop ticks.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();

            m_MinRectTransform = Transform.Find("UI_HMI/Btn_NewLife/Min").GetComponent<RectTransform>();
            m_SecondRectTransform = Transform.Find("UI_HMI/Btn_NewLife/Second").GetComponent<RectTransform>();
            m_HourRectTransform = Transform.Find("UI_HMI/Btn_NewLife/Hour").GetComponent<RectTransform>();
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
    }
}
