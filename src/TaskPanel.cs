/*
 * Shows special and daily task lists with the diamond count, and animates diamonds flying to the
 * counter when a finished task's reward is claimed. OnInit wires the buttons and caches the
 * prefabs, atlas and task center. OnOpen subscribes to the ad-refresh event and the diamond-count
 * message, fades in while the center checks its tasks, then rebuilds the lists in RefreshUI.
 * Claiming a reward starts DiamondAnim, which grants the reward, spawns one image per awarded
 * diamond and flies each to the counter, raising the shown number by one as it lands. OnClose
 * unsubscribes and cancels the animation sources kept in diamondAnimCancelList.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    /// <summary>
    ///   任务面板
    /// </summary>
    [UIPrefabName(Name = "TaskPanel")]
    public class TaskPanel : UIFormBase
    {
        /// <summary>
        /// Row prefab that GenerateItem instantiates for each daily task; specialTaskItem plays the
        /// same role for special tasks.
        /// </summary>
        private GameObject dailyTaskItem;
        private GameObject specialTaskItem;
        /// <summary>
        /// Resolved once in InitResourceCache, then used for task data, diamond count and refresh
        /// checks.
        /// </summary>
        private AchivementTaskCenter achivementTaskCenter;
        private SpriteAtlas _iconAtlas;

        /// <summary>
        /// Holds one source per DiamondAnim run; RefreshUI replaces the list and OnClose cancels
        /// its entries.
        /// </summary>
        private List<System.Threading.CancellationTokenSource> diamondAnimCancelList;

        [SerializeField] private RectTransform m_RootRectTransform;
        [SerializeField] private UnityEngine.UI.ScrollRect m_SpecialScrollScrollRect;
        [SerializeField] private UnityEngine.UI.ScrollRect m_DailyScrollScrollRect;
        [SerializeField] private TMPro.TextMeshProUGUI m_DiamondNumTextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_DiamondButton;
        [SerializeField] private UnityEngine.UI.Image m_DiamondImage;
        [SerializeField] private TMPro.TextMeshProUGUI m_AwardRateTextMeshProUGUI;
        [SerializeField] private UnityEngine.UI.Button m_AdRefreshButton;
        [SerializeField] private RectTransform m_DiamondAnimRootRectTransform;
        [SerializeField] private UnityEngine.UI.Button m_ReturnButton;
        /// <summary>
        /// Template cloned once for each spawned diamond.
        /// </summary>
        [SerializeField] private UnityEngine.UI.Image m_DiamondItemImage;
        /// <summary>
        /// Template cloned as the per-claim container that groups that claim's diamonds.
        /// </summary>
        [SerializeField] private RectTransform m_AnimRootItemRectTransform;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitBtns();
            InitResourceCache();
        }

        /// <summary>
        /// async void lets the framework call it as a plain override. RefreshUI runs only after the
        /// fade, which awaits the center's refresh check, has finished.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.TasksAdRefresh, OnAdRefreshTasks);

            // Paired with RemoveUIMessageReceiver in OnClose so a closed panel stops updating the
            // counter.
            RegisterUIMessageReceiver(Constant.UIMsg.RefreshDiamondNum, OnDiamondRefresh);
            await UIAnim.ShowFade(GameObject, achivementTaskCenter.PanelCheckRefreshTasks());
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.OpenTaskPanel);
            RefreshUI();
        }

        /// <summary>
        /// Overwrites the count with the center's value, replacing any partial count left by flying
        /// diamonds.
        /// </summary>
        private void OnDiamondRefresh(object userdata)
        {
            m_DiamondNumTextMeshProUGUI.text = achivementTaskCenter.DiamondNum.MoneyFormat();
        }
        public override void OnClose(object userData, Action closeComplete)
        {
            CustomHelper.LifeEventRemoveListener(Constant.UIMsg.TasksAdRefresh, OnAdRefreshTasks);
            RemoveUIMessageReceiver(Constant.UIMsg.RefreshDiamondNum, OnDiamondRefresh);
            // The null check covers a close during the opening fade, before RefreshUI has created
            // the list.
            diamondAnimCancelList?.ForEach(o => o.SafeCancel());
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// Raised as an event rather than called directly; the lists are rebuilt only in the reward
        /// callback.
        /// </summary>
        private void OnAdRefreshTasks(object sender, EventArgs args)
        {
            CustomHelper.ShowReward("任务刷新", () =>
            {
                RefreshUI();
            });
        }

        private void InitBtns()
        {

            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);

            // Clearing first ensures that repeated InitBtns calls still leave exactly one listener
            // per button.
            m_AdRefreshButton.onClick.RemoveAllListeners();
            m_AdRefreshButton.onClick.AddListener(() =>
            {
                achivementTaskCenter.AdRefreshTasks();
            });

            m_DiamondButton.onClick.RemoveAllListeners();
            m_DiamondButton.onClick.AddListener(() =>
            {
                // Forget drops the UniTask, so the ad flow runs without blocking the click.
                App.Make<AchivementTaskCenter>().WatchDiamondAd().Forget();
            });
        }

        private void InitResourceCache()
        {
            dailyTaskItem = DatabaseSet.GetAsset<GameObject>("DailyTaskItem");
            specialTaskItem = DatabaseSet.GetAsset<GameObject>("SpecialTaskItem");
            achivementTaskCenter = App.Make<AchivementTaskCenter>();
            _iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        }

        /// <summary>
        /// Rebuilds from scratch: the lists are cleared, and clearing the animation root also
        /// destroys any diamond containers still in flight.
        /// </summary>
        private void RefreshUI()
        {
            diamondAnimCancelList = new List<System.Threading.CancellationTokenSource>();
            m_DiamondAnimRootRectTransform.ClearChilds();
            m_SpecialScrollScrollRect.content.ClearChilds();
            m_DailyScrollScrollRect.content.ClearChilds();

            m_DiamondNumTextMeshProUGUI.text = achivementTaskCenter.DiamondNum.MoneyFormat();

            // Each entry maps a task to a pair: Key means the reward can be claimed, Value means
            // it already has been.
            var specialTaskItemData = achivementTaskCenter.GetTasksData(Constant.DBKey.SpecialTasksData);
            var dailyTaskItemData = achivementTaskCenter.GetTasksData(Constant.DBKey.DailyTasksData);

            GenerateItem(specialTaskItemData, m_SpecialScrollScrollRect.content, specialTaskItem);
            GenerateItem(dailyTaskItemData, m_DailyScrollScrollRect.content, dailyTaskItem);
        }

        /// <summary>
        /// 生成表项
        /// </summary>
        private void GenerateItem(Dictionary<TaskUnion, KeyValuePair<bool, bool>> dic, Transform root, GameObject prefab)
        {
            foreach (var kvp in dic)
            {
                TaskUnion taskUnion = kvp.Key;
                bool canGetReward = kvp.Value.Key;
                bool getReward = kvp.Value.Value;

                Transform ins = GameObject.Instantiate(prefab, root).transform;

                ins.Find("Name").GetComponent<TextMeshProUGUI>().text = taskUnion.Name;
                ins.Find("Desc").GetComponent<TextMeshProUGUI>().text = taskUnion.GetDesc();
                ins.Find("ProgressDesc").GetComponent<TextMeshProUGUI>().text = taskUnion.GetProgressDesc();
                ins.Find("AwardNum").GetComponent<TextMeshProUGUI>().text = "奖励 " + taskUnion.DiamondAward.MoneyFormat();

                Button btn = ins.GetComponent<Button>();
                // A task that cannot be claimed keeps a disabled button and its prefab's default
                // look.
                btn.enabled = canGetReward;
                if (canGetReward)
                {
                    GameObject finishTag = ins.Find("Finish").gameObject;
                    // The Finish tag shows only for "claimable but not yet claimed"; already
                    // claimed rows get the greyed state instead.
                    finishTag.SetActive(!getReward);
                    if (getReward)
                    {
                        SetFinishGetRewardState(ins, btn);
                    }
                    else
                    {
                        var diamond = ins.Find("Diamond");
                        // Captures the per-row locals. Greying the row also disables the button,
                        // so the reward is claimed only once per build.
                        btn.onClick.AddListener(() =>
                        {
                            finishTag.gameObject.SetActive(false);
                            SetFinishGetRewardState(ins, btn);
                            DiamondAnim(diamond, taskUnion).Forget();
                        });
                    }
                }
            }
        }

        private void SetFinishGetRewardState(Transform ins, Button btn)
        {
            ins.GetComponent<Image>().sprite = _iconAtlas.GetSprite("Img_Task_FinishBg");
            ins.Find("Diamond").GetComponent<Image>().sprite = _iconAtlas.GetSprite("Icon_DiamondDark");
            btn.enabled = false;
        }

        /// <summary>
        /// Converts the icon's world position to screen space and then to a local point in the
        /// animation root, both with Camera.main, so diamonds spawn over the tapped row.
        /// </summary>
        private Vector2 AnchorPosConverter(Transform itemDiamond)
        {
            Vector2 sp = RectTransformUtility.WorldToScreenPoint(Camera.main, itemDiamond.transform.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_DiamondAnimRootRectTransform, sp, Camera.main,
                out var localPoint);
            return localPoint;
        }

        private async UniTask DiamondAnim(Transform diamond, TaskUnion union)
        {
            int num = union.DiamondAward;
            var centerInstance = App.Make<AchivementTaskCenter>();
            // The reward is granted before any animation, so cancelling the animation does not
            // undo it.
            centerInstance.GetTaskReward(union);

            System.Threading.CancellationTokenSource source = new System.Threading.CancellationTokenSource();
            diamondAnimCancelList.Add(source);

            Vector2 anchorPos = AnchorPosConverter(diamond);
            // Each diamond is offset by a random amount in (-40, 40) on each axis from the row
            // icon.
            Vector2 radomOffset = new Vector2(-40, 40);
            Vector2Int radomDelaySpawn = new Vector2Int(50, 200);
            var generateDiaTask = new List<UniTask>();

            //钻石节点
            RectTransform diaInsRoot = GameObject.Instantiate(m_AnimRootItemRectTransform, m_DiamondAnimRootRectTransform);
            //钻石生成任务 保存
            for (int i = 0; i < num; i++)
            {
                generateDiaTask.Add(GenerateDiamond(anchorPos, radomOffset, radomDelaySpawn, diaInsRoot, source.Token));
            }

            // All diamonds appear before any starts flying.
            await UniTask.WhenAll(generateDiaTask.ToArray());


            //钻石飞起来

            generateDiaTask = new List<UniTask>();
            Vector2 range = new Vector2(1, 1.5f);
            Vector2Int speedRange = new Vector2Int(200, 400);
            // The children counted here are exactly the diamonds spawned into this claim's own
            // container.
            for (int i = 0; i < diaInsRoot.childCount; i++)
            {
                var child = diaInsRoot.GetChild(i);
                generateDiaTask.Add(DiamondFlyAnim(child, range, speedRange, source));
            }

            await UniTask.WhenAll(generateDiaTask.ToArray());
            // The container is removed only after every diamond has landed and destroyed itself.
            GameObject.Destroy(diaInsRoot.gameObject);
        }

        private async UniTask GenerateDiamond(Vector2 spawnAnchorPos, Vector2 range, Vector2Int delayRange, RectTransform root, System.Threading.CancellationToken token)
        {
            // The delay and the scale tween both observe the token, so OnClose stops pending
            // spawns.
            await UniTask.Delay(CustomHelper.RandomInRange(delayRange), cancellationToken: token);
            Vector2 poss = new Vector2(spawnAnchorPos.x + CustomHelper.RandomInRange(range), spawnAnchorPos.y + CustomHelper.RandomInRange(range));
            RectTransform tf = GameObject.Instantiate(m_DiamondItemImage.gameObject, root).GetComponent<RectTransform>();

            tf.anchoredPosition = poss;

            await tf.DOScale(Vector3.one, 0.2f).ToUniTask(cancellationToken: token);
        }

        /// <summary>
        /// Each diamond waits a random delay from flyDelayRange in milliseconds, then moves for a
        /// random duration in seconds from flyRange with OutCubic easing.
        /// </summary>
        private async UniTask DiamondFlyAnim(Transform child, Vector2 flyRange, Vector2Int flyDelayRange, System.Threading.CancellationTokenSource source)
        {
            await UniTask.Delay(CustomHelper.RandomInRange(flyDelayRange), cancellationToken: source.Token);
            // Targets the diamond button's anchored position, the same node InstallField binds to
            // m_DiamondImage.
            Vector2 targetPos = m_DiamondImage.rectTransform.anchoredPosition;
            await child.GetComponent<RectTransform>().DOAnchorPos(targetPos, SecondLife.Helper.CustomHelper.RandomInRange(flyRange)).SetEase(Ease.OutCubic).ToUniTask(cancellationToken: source.Token);
            //完成动画后增加钻石
            long fromDiamondNum = long.Parse(m_DiamondNumTextMeshProUGUI.text.Replace(",", ""));
            m_DiamondNumTextMeshProUGUI.text = (fromDiamondNum + 1).MoneyFormat();

            GameObject.Destroy(child.gameObject);
        }

        /// <summary>
        ///  安装绑定属性
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_SpecialScrollScrollRect = Transform.Find("Root/Special/SpecialScroll").GetComponent<UnityEngine.UI.ScrollRect>();
            m_DailyScrollScrollRect = Transform.Find("Root/Daily/DailyScroll").GetComponent<UnityEngine.UI.ScrollRect>();
            m_DiamondNumTextMeshProUGUI = Transform.Find("Root/DiamondNum").GetComponent<TMPro.TextMeshProUGUI>();
            // The button and the image come from the same "Root/Diamond" node, which is also where
            // the diamonds fly.
            m_DiamondButton = Transform.Find("Root/Diamond").GetComponent<UnityEngine.UI.Button>();
            m_DiamondImage = Transform.Find("Root/Diamond").GetComponent<UnityEngine.UI.Image>();
            m_AwardRateTextMeshProUGUI = Transform.Find("Root/AwardRate").GetComponent<TMPro.TextMeshProUGUI>();
            m_AdRefreshButton = Transform.Find("Root/AdRefresh").GetComponent<UnityEngine.UI.Button>();
            m_DiamondAnimRootRectTransform = Transform.Find("DiamondAnimRoot").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<UnityEngine.UI.Button>();
            // Both Temp entries are templates that are cloned and never shown directly.
            m_DiamondItemImage = Transform.Find("Temp/DiamondItem").GetComponent<UnityEngine.UI.Image>();
            m_AnimRootItemRectTransform = Transform.Find("Temp/AnimRootItem").GetComponent<RectTransform>();
        }

        /// <summary>
        /// This override and the three after it only defer to the base implementation.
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
    }
}
