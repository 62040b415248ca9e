/*
 * Plays an animated review of the photos held in the photo helper's review cache, then lets the
 * player browse them by hand. The photos are trimmed when there are more than 15, laid out three
 * per row under an animated root, slid in, and scrolled back at a speed the player can triple by
 * holding a speed-up area. When the scroll reaches its target, or the close button is pressed
 * during playback, the root moves into a scroll view and the button becomes a real close that
 * reopens a tombstone panel. procedureCts guards the main sequence, skipCts guards the skip click,
 * and cancelling speedCtrlSource restarts the scroll at a new speed.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using SecondLife.API;
using static SecondLife.Data.Life;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Helper;
using SecondLife.UI.Mono;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Object = UnityEngine.Object;

namespace HotFixUIForm
{
    // -------------------------------------------------
    // UI Name: DeathReviewPanel
    // UI Description: 死亡回顾界面
    // -------------------------------------------------
    [Wingjoy.Framework.Runtime.UI.UIPrefabName(Name = "DeathReviewPanel")]
    public class DeathReviewPanel : UIFormBase
    {
        #region 借由 UIFormCodeGenEditor 生成的内容

        [SerializeField]
        private RectTransform m_RotateRootRectTransform;

        [SerializeField]
        private RectTransform m_AnimRootRectTransform;

        [SerializeField]
        private ScrollRect m_PhotoScrollScrollRect;

        [SerializeField]
        private RectTransform m_SpeedUpRectTransform;

        [SerializeField]
        private Button m_CloseButton;

        [SerializeField]
        private Image m_CloseImage;

        [SerializeField]
        private TextMeshProUGUI m_CloseLabelTextMeshProUGUI;

        [SerializeField]
        private Image m_PrefixTipImage;

        [SerializeField]
        private Image m_StartRootImage;

        [SerializeField]
        private TextMeshProUGUI m_TitleTextMeshProUGUI;

        /// <summary>
        /// 绑定UI
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each field is bound by its hierarchy path, so renaming a node in the prefab makes
            // Find return null and the GetComponent call then throws.
            m_RotateRootRectTransform = (RectTransform) Transform.Find("RotateRoot").GetComponent<RectTransform>();
            m_AnimRootRectTransform = (RectTransform) Transform.Find("RotateRoot/AnimRoot").GetComponent<RectTransform>();
            m_PhotoScrollScrollRect = (ScrollRect) Transform.Find("PhotoScroll").GetComponent<ScrollRect>();
            m_SpeedUpRectTransform = (RectTransform) Transform.Find("SpeedUp").GetComponent<RectTransform>();
            m_CloseButton = (Button) Transform.Find("Close").GetComponent<Button>();
            m_CloseImage = (Image) Transform.Find("Close").GetComponent<Image>();
            m_CloseLabelTextMeshProUGUI = (TextMeshProUGUI) Transform.Find("Close/CloseLabel").GetComponent<TextMeshProUGUI>();
            m_PrefixTipImage = (Image) Transform.Find("PrefixTip").GetComponent<Image>();
            m_StartRootImage = (Image) Transform.Find("StartRoot").GetComponent<Image>();
            m_TitleTextMeshProUGUI = (TextMeshProUGUI) Transform.Find("StartRoot/Title").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// 初始化子界面
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 刷新子界面
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子界面
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 关闭子界面
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        #endregion
        /// <summary>
        /// Row prefab holding three photo slots; one copy is made per row in InitReviewItems.
        /// </summary>
        private GameObject deathReviewItem;
        private Material mohuMaterial;
        private Material blingMaterial;

        /// <summary>
        /// Replaced in OptimizePhotoToShow with either the cache list itself or a filtered copy;
        /// its count drives row count, height and all timings.
        /// </summary>
        private List<PhotoUIData> photosList = new List<PhotoUIData>();
        
        private IFixedRandom fixedRandom => App.Make<IFixedRandom>();
        /// <summary>
        /// procedureCts is created in StartProcedure and skipCts in CloseBind(true); OnClose
        /// cancels both so that pending tweens and awaits stop.
        /// </summary>
        private CancellationTokenSource procedureCts, skipCts;

        private AudioManager audioManager;

        /// <summary>
        /// targetFloat is the Y position where the back-scroll ends, speed is in units per second,
        /// and block disables the speed-up handlers once the scroll has finished.
        /// </summary>
        private float targetFloat;
        private float speed;
        private bool block;
        /// <summary>
        /// The BackSpeed setter cancels this source to kill the running scroll tween, so that
        /// StartReviewBack can restart from the current position at the new speed.
        /// </summary>
        private CancellationTokenSource speedCtrlSource;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The procedure starts only after the panel's fade-in has completed.
            await UIAnim.ShowFade(GameObject);
            StartProcedure().Forget();
        }

        public override async void OnClose(object userData, Action closeComplete)
        {
            // Cancelling before the base close kills any running tweens, because every one of them
            // is awaited with TweenCancelBehaviour.Kill.
            StopAllAsyncTasks();
            base.OnClose(userData, closeComplete);
            await UniTask.DelayFrame(1); // 等待 1 帧再销毁，避免部分紫砂
            CoreHotFix.UI.Release<DeathReviewPanel>();
        }

        private void StopAllAsyncTasks()
        {
            procedureCts.SafeCancel();
            skipCts.SafeCancel();
        }
        
        private void InitResourceCache()
        {
            deathReviewItem = DatabaseSet.GetAsset<GameObject>("DeathReviewItem");
            mohuMaterial = DatabaseSet.GetAsset<Material>("Mat_DeathReview_Mohu");
            blingMaterial = DatabaseSet.GetAsset<Material>("Mat_DeathReview_Recall");
            
            audioManager = App.Make<AudioManager>();
        }

        /// <summary>
        /// 流程
        /// </summary>
        private async UniTaskVoid StartProcedure()
        {
            procedureCts = new CancellationTokenSource();
            // Builds the rows and returns the total root height, which later sets where the
            // back-scroll stops.
            var target = InitReviewItems();
            
            m_StartRootImage.SetColorAlpha(1);
            await m_StartRootImage.DOFade(0, 0.5f).ToUniTask(TweenCancelBehaviour.Kill, procedureCts.Token);
            m_StartRootImage.gameObject.SetActive(false);
            audioManager.StopBGMusic();
            audioManager.Play(EnumSfxAudio.Photo_Return_FX);
            // Slides the root to Y 480, taking 0.8 s for 6 photos and at most 2 s; see
            // GetMoveDownAnimTime.
            await m_AnimRootRectTransform.DOLocalMoveY(480, GetMoveDownAnimTime()).SetEase(Ease.Linear).ToUniTask(TweenCancelBehaviour.Kill, procedureCts.Token);
            // Starts at index 1 so the first child, which InitReviewItems keeps, is skipped; every
            // slot image in the later children switches to blingMaterial.
            for (int i = 1; i < m_AnimRootRectTransform.childCount; i++)
            {
                var item = m_AnimRootRectTransform.GetChild(i);
                for (int j = 0; j < item.childCount; j++)
                {
                    item.GetChild(j).GetComponent<Image>().material = blingMaterial;
                }
            }
            await UniTask.Delay(TimeSpan.FromSeconds(0.5f), cancellationToken: procedureCts.Token);
            audioManager.Play(EnumSfxAudio.Tapes_Sound);
            ShowCloseBtn().Forget();
            // With 6 photos: height 4306, targetFloat 4165, totalTime 9 s, so speed is about 462.8
            // units per second.
            var totalTime = photosList.Count * 1.5f;
            targetFloat = target - 141;
            speed = targetFloat / totalTime;
            block = false;
            m_SpeedUpRectTransform.gameObject.SetActive(true);
            // Pressing triples the speed and releasing divides it by three, both through BackSpeed
            // so that the running tween restarts.
            m_SpeedUpRectTransform.gameObject.GetOrAddComponent<PointerUpDownComponent>().Init(() =>
            {
                if (!block)
                {
                    BackSpeed *= 3;
                }
            }, () =>
            {
                if (!block)
                {
                    BackSpeed /= 3;
                }
            });
            StartReviewBack().Forget();
        }

        private float BackSpeed
        {
            get => speed;
            set
            {
                // Only a real change cancels the tween; setting the same value leaves the scroll
                // running.
                if (value != speed )
                {
                    speed = value;
                    speedCtrlSource.SafeCancel();
                }
            }
        }

        private async UniTask StartReviewBack()
        {
            speedCtrlSource = new CancellationTokenSource();
            // Duration is the remaining distance over the current speed; for example, 2000 units
            // at 400 per second takes 5 s, and after a press (1200 per second) about 1.67 s.
            float duration = (targetFloat - m_AnimRootRectTransform.anchoredPosition.y) / speed;
            // With Kill the await returns once the tween is killed, so the checks below also run
            // after a speed change.
            await m_AnimRootRectTransform.DOLocalMoveY(targetFloat, duration).SetEase(Ease.Linear).ToUniTask(TweenCancelBehaviour.Kill, speedCtrlSource.Token);
            // A skip cancels procedureCts, and this check then keeps the finish logic from running
            // a second time.
            if (procedureCts.CheckRuning())
            {
                // Reaching the target ends playback; falling short means the tween was killed for
                // a speed change, so scrolling resumes.
                if (m_AnimRootRectTransform.anchoredPosition.y >= targetFloat)
                {
                    // 结束
                    block = true;
                    m_SpeedUpRectTransform.gameObject.SetActive(false);
                    audioManager.Stop(EnumSfxAudio.Tapes_Sound);
                    audioManager.Play(EnumSfxAudio.Photo_Final_SFX);
                    ManualCtrlStage();
                }
                else
                {
                    StartReviewBack().Forget();
                }
            }
        }

        private float GetMoveDownAnimTime()
        {
            var n = photosList.Count;
            // 15 × 0.13333334 is about 2, so the cap joins the per-photo rate without a jump.
            if (n >= 15) return 2f;
            return 0.13333334f * n;
        }

        /// <summary>
        /// Reached both from the natural end of playback and from the skip click.
        /// </summary>
        private void ManualCtrlStage()
        {
            audioManager.Stop(EnumSfxAudio.Tapes_Sound);
            // Kills any scroll tween still running, which matters on the skip path.
            speedCtrlSource.SafeCancel();
            m_RotateRootRectTransform.gameObject.SetActive(false);
            // The scroll content takes the root's height so the whole column of rows can be
            // scrolled.
            m_PhotoScrollScrollRect.content.sizeDelta = new Vector2(976, m_AnimRootRectTransform.sizeDelta.y);
            // SetParent keeps the world position by default, so the root stays where playback left
            // it.
            m_AnimRootRectTransform.SetParent(m_PhotoScrollScrollRect.content);
            m_PhotoScrollScrollRect.gameObject.SetActive(true);
            // Relabels the same button as a plain close and waits for the click.
            CloseBind(false).Forget();
        }
        
        private async UniTaskVoid ShowCloseBtn()
        {
            m_CloseButton.gameObject.SetActive(true);
            // Fades the button in over one second before it starts accepting skip clicks.
            await m_CloseImage.DOFade(1, 1).SetEase(Ease.Linear).ToUniTask(TweenCancelBehaviour.Kill, procedureCts.Token);
            CloseBind(true).Forget();
        }

        private async UniTaskVoid CloseBind(bool skip)
        {
            if (skip)
            {
                m_CloseLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[WatchCinema.DoubleHappinessSkip]");
                skipCts = new CancellationTokenSource();
                // Waits for one click; cancelling skipCts ends this wait, which the close path
                // does so that one click is not handled twice.
                await m_CloseButton.OnClickAsync(skipCts.Token);
                Debug.Log("进入跳过逻辑");
                m_SpeedUpRectTransform.gameObject.SetActive(false);
                // Stops the main sequence before switching to manual browsing, so StartReviewBack
                // will not also call ManualCtrlStage.
                procedureCts.SafeCancel();
                ManualCtrlStage();
            }
            else
            {
                m_CloseLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[Constant.LocStr.Close]");
                skipCts.SafeCancel();
                await m_CloseButton.OnClickAsync();
                audioManager.PlayBGMusic();
                // Opens the tombstone panel in Cover mode before closing this one; OnClose then
                // releases this panel a frame later.
                OpenTombstoneByIdx(OpenMode.Cover);
                CoreHotFix.UI.Close(this);
            }
        }

        /// <summary>
        /// 初始化回顾点
        /// </summary>
        /// <returns></returns>
        private float InitReviewItems()
        {
            var animRoot = m_AnimRootRectTransform.transform;
            // need to save child
            List<string> exceptChildName = new List<string>();
            exceptChildName.Add("Head");
            // Removes the rows left from a previous opening but keeps the child named "Head".
            animRoot.ClearChilds(exceptChildName);
            var photoRoot = m_PhotoScrollScrollRect.content.transform;
            photoRoot.ClearChilds();
            var database = DatabaseSet.GetDatabase<DeathReviewDatabase>();
            OptimizePhotoToShow();
            var (height, wholeNum, surplusNum) = CalHeightWholeNum(photosList.Count);
            m_AnimRootRectTransform.sizeDelta = new Vector2(976, height);
            // The root starts at height − 141, the same offset that StartProcedure uses for
            // targetFloat.
            m_AnimRootRectTransform.localPosition= new Vector3(0, height - 141, 0);
            var idx = 0;
            // Row count is count / 3 rounded up; 7 photos give 2 full rows plus 1, so 3 rows.
            for (var i = 0; i < wholeNum + (surplusNum > 0 ? 1 : 0); i++)
            {
                var item = Object.Instantiate(deathReviewItem, m_AnimRootRectTransform).transform;
                for (int j = 0; j < 3; j++)
                {
                    // On a partial last row the remaining slots keep the prefab's default content.
                    if(idx == photosList.Count) break;
                    var photoData = photosList[idx];
                    var slot = item.GetChild(j);
                    // The caption comes from the review database, built from the photo's file name
                    // and its review point.
                    slot.Find("LabelArea/Desc").GetComponent<TextMeshProUGUI>().text = database.ParseFileName(photoData.FileName, photoData.DeathReviewPoint);
                    slot.GetComponent<Image>().UseSpriteAndAdaptSize(photoData.Icon, PhotoHelper.DeathPreviewPhotoSize.x, PhotoHelper.DeathPreviewPhotoSize.y);
                    idx++;
                }
            }
            return height;
        }

        private (float, int, int) CalHeightWholeNum(int spCount)
        {
            var wholeNum = spCount / 3;
            var surplusNum = spCount % 3;
            // The height is 210 plus 2048 per full row and a third of 2048 for each leftover
            // photo; 7 photos give 210 + (2 + 1/3) × 2048 ≈ 4988.67.
            return (141 + 69 + (wholeNum + surplusNum * 1f / 3) * 2048, wholeNum, surplusNum) ;
        }

        private void OptimizePhotoToShow()
        {
            photosList = App.Make<PhotoHelper>().ReviewPhotosCache;
            // With 15 or fewer photos the cache list is used as it is; above that, a copy is
            // filtered so the cache itself is not changed.
            if (photosList.Count > 15)
            {
                var currentNum = photosList.Count;
                var copyList = new List<PhotoUIData>(photosList.ToArray());
                // 只取第一次
                HandleOnlyFirstTime(ref copyList);
                // 不显示的
                HandleNoShow(ref copyList);
                photosList = copyList;
                Debug.Log($"优化显示，优化前后数量：{currentNum} -- {photosList.Count}");
            }
        }

        private void HandleOnlyFirstTime(ref List<PhotoUIData> copyList)
        {
            //  如果两个以上记录，只记录第一个
            List<EnumDeathReviewPoint> onlyFirstTime = new List<EnumDeathReviewPoint>
            {
                EnumDeathReviewPoint.CyberBossIntimate, // 赌狗皇帝
                EnumDeathReviewPoint.GangBossIntimate, // 飞车强盗团团长
                EnumDeathReviewPoint.MoonSheRequestCrystal, // 双恋月神要水晶
                EnumDeathReviewPoint.MoonSheRequestMouth, // 双恋月神要心灵嘴巴
                EnumDeathReviewPoint.MoonSheRequestHeart, // 双恋月神要心
                EnumDeathReviewPoint.MoonSheRequestArm, // 双恋月神要太阳臂
                EnumDeathReviewPoint.HappyPickCoin, // 蹦蹦导网拣币
                EnumDeathReviewPoint.RabbitGift, // 小兔子赠礼
                EnumDeathReviewPoint.BirthDayCardCorrect, // 生日卡正确
                EnumDeathReviewPoint.BirthDayCardMiss, // 生日卡错误
                EnumDeathReviewPoint.DarkOverGift, // 黑暗领主赠礼
                EnumDeathReviewPoint.MoonSheGift, // 双恋月神赠礼
                EnumDeathReviewPoint.HappyGift // 蹦蹦导网赠礼
            };

            foreach (var point in onlyFirstTime)
            {
                var list = copyList.FindAll(o =>  o.DeathReviewPoint == point);
                if(list.Count <= 1) continue;
                // Sorting this sub-list uses PhotoUIData's own ordering and does not reorder
                // copyList.
                list.Sort();
                var first = list[0];
                // The entry that sorts first is kept; every other entry for this point is removed
                // from copyList.
                list.Remove(first);
                foreach (var item in list)
                {
                    copyList.Remove(item);
                }
            }
        }
        
        private void HandleNoShow(ref List<PhotoUIData> copyList)
        {
            // 暂时没有的回顾点，直接从列表中去除
            List<EnumDeathReviewPoint> noShows = new List<EnumDeathReviewPoint>
            {
                EnumDeathReviewPoint.MoonSheChest, // 双恋月神红色宝箱
                EnumDeathReviewPoint.Apple, // 有毒的苹果
                EnumDeathReviewPoint.MoonSheTaskItem, // 双恋月神任务道具
            };       
            foreach (var point in noShows)
            {
                // Every entry for these points is removed, whatever the count, so the result can
                // drop to 15 or fewer.
                copyList.RemoveAll(o =>  o.DeathReviewPoint == point);
            }
        }

        public void OpenTombstoneByIdx(OpenMode openMode = OpenMode.TopSwitch)
        {
            // Indices 0 to 4 each open their own tombstone panel; any other value falls back to
            // TombstonePanel.
            switch (CurrentLife.TombstonePanelIdx)
            {
                case 0:
                    CoreHotFix.UI.Open<TombstonePanel>(openMode);
                    break;
                case 1:
                    CoreHotFix.UI.Open<TombstoneArchivesPanel>(openMode);
                    break;
                case 2:
                    CoreHotFix.UI.Open<TombstoneCrystalBallPanel>(openMode);
                    break;
                case 3:
                    CoreHotFix.UI.Open<TombstoneProjectionHallPanel>(openMode);
                    break;
                case 4:
                    CoreHotFix.UI.Open<TombstoneTapePanel>(openMode);
                    break;
                default:
                    CoreHotFix.UI.Open<TombstonePanel>(openMode);
                    break;
            }
        }
    }
}
