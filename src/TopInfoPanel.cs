/*
 * Runs the top bar of the main screen. It shows the player's money, opens the bill, task, menu and
 * bag panels, and shows badge images. OnInit wires the four buttons and subscribes to UI and
 * life-event messages, then draws the money and the dead state once. After that the messages drive
 * all updates: a money refresh animates the label from the shown value to the new total, the death
 * message disables the bag button, and task and bag messages show or hide the badges.
 */
using CatLib;
using DG.Tweening;
using SecondLife.API;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Application = UnityEngine.Device.Application;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    /// <summary>
    /// 顶部面板
    /// </summary>
    [UIPrefabName(Name = "TopInfoPanel")]
    public class TopInfoPanel : UIFormBase
    {
        #region 字段

        [SerializeField] private TextMeshProUGUI m_MoneyLabelTextMeshProUGUI;
        [SerializeField] private Button m_BackPackButton;
        [SerializeField] private Button m_BillButton;
        [SerializeField] private Button m_TaskButton;
        [SerializeField] private Image m_TaskFinishTagImage;
        [SerializeField] private Button m_MenuButton;
        #endregion

        #region 生命周期方法
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            Lock = true;
            BindButtons();
            RegistryUIMessage();
            // Draws the current money and dead state once; any later change reaches this panel
            // through the messages registered just above.
            SetHeadAreaInfo();
            SetPlayerDeadState(SelfPlayer.IsDead);
            // The task badge starts hidden and only a later TaskFinish message shows it.
            m_TaskFinishTagImage.gameObject.SetActive(false);
        }
        /// <summary>
        /// 绑定按钮
        /// </summary>
        private void BindButtons()
        {
            CustomHelper.AddMenuListenerWithAudio(m_BillButton, OnBillBtnClick);
            CustomHelper.AddMenuListenerWithAudio(m_TaskButton, OnTaskBtnClick);
            CustomHelper.AddMenuListenerWithAudio(m_MenuButton, OnMenuBtnClick);
            CustomHelper.AddMenuListenerWithAudio(m_BackPackButton, OnBackPackBtnClick);
        }
        /// <summary>
        /// 注册UI消息
        /// </summary>
        private void RegistryUIMessage()
        {
            RegisterUIMessageReceiver(Constant.UIMsg.RefreshSelfMoney, (data) =>
            {
                SetHeadAreaInfo();
            });
            //玩家死亡的消息接收
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.MainPanelPlayerDeadState, (sender, args) =>
            {
                // Only ever passes true, and no handler in this class enables the button again, so
                // the bag stays disabled once the player has died.
                SetPlayerDeadState(true);
            }, true);
            //任务完成消息的接收
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.TaskFinish, OnTaskFinish);
            //手动领取任务奖励
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.ManualGetTaskReward, OnGetTaskReward);

            //背包有新奖励
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.BagReward, OnBagReward);
        }

        
        #endregion

        #region 公有方法

        //顶部金钱展示信息
        public void SetHeadAreaInfo()
        {
            long money = SelfPlayer.Money.Value;
            Debug.Log(CustomHelper.MoneyFormat(money));
            // The count-up needs a start value, so it reads it back from the label; this works
            // only when the shown text parses as a long under invariant currency rules, and
            // otherwise the else branch writes the new value without animating.
            if (long.TryParse(m_MoneyLabelTextMeshProUGUI.text, NumberStyles.Currency, CultureInfo.InvariantCulture, out long curMoney))
            {

                // Completes any running count-up on this label so two tweens never write to it at
                // once; curMoney was read before this call, so the new tween starts from whatever
                // value was on screen mid-animation.
                DOTween.Kill(m_MoneyLabelTextMeshProUGUI, true);

                // Counts linearly from the shown value to the new total over 0.5 s, reformatting
                // on every step; for example, 100 shown and 250 owned passes 175 at 0.25 s.
                // SetTarget is what lets the Kill above find this tween, and OnComplete writes the
                // exact final string.
                DOTween.To(() => curMoney, (newValue) =>
                {
                    m_MoneyLabelTextMeshProUGUI.text = CustomHelper.MoneyFormat(newValue);
                }, money, 0.5f).SetEase(Ease.Linear).SetTarget(m_MoneyLabelTextMeshProUGUI).OnComplete(() =>
                {
                    m_MoneyLabelTextMeshProUGUI.text = CustomHelper.MoneyFormat(money);
                });
            }
            else
            {
                m_MoneyLabelTextMeshProUGUI.text = CustomHelper.MoneyFormat(money);
            }
            
        }
        //玩家是否死亡的状态
        private void SetPlayerDeadState(bool dead)
        {
            //只需当玩家死亡时禁用背包
            m_BackPackButton.interactable = !dead;
        }


        #endregion

        #region 按钮回调


        private void OnBillBtnClick()
        {
            CoreHotFix.UI.Open<BillPanel>(OpenMode.Cover);
        }

        private void OnBackPackBtnClick()
        {
            Debug.Log("背包按钮点击");
            CoreHotFix.UI.Open<BagPanel>(OpenMode.TopSwitch);
        }

        private void OnMenuBtnClick()
        {
            Debug.Log("菜单按钮点击");
            CoreHotFix.UI.Open<MenuPanel>(OpenMode.TopSwitch);
        }

        private void OnTaskBtnClick()
        {
            Debug.Log("任务按钮点击");
            CoreHotFix.UI.Open<TaskPanel>(OpenMode.Cover);
        }
        /// <summary>
        /// 任务完成消息接收
        /// </summary>
        /// <param name="userdata"></param>
        /// <param name="eventArgs"></param>
        private void OnTaskFinish(object userdata, System.EventArgs eventArgs)
        {
            // Skips the badge while the task panel exists and is visible, since the player is
            // already looking at the tasks; the null check covers the case where no task panel is
            // returned.
            var taskPanel = CoreHotFix.UI.Get<TaskPanel>();
            if (taskPanel != null && taskPanel.GameObject.activeSelf)
            {
                return;
            }
            m_TaskFinishTagImage.gameObject.SetActive(true);
        }
        /// <summary>
        /// 手动领取任务奖励
        /// </summary>
        /// <param name="userdata"></param>
        /// <param name="eventArgs"></param>
        private void OnGetTaskReward(object userdata, System.EventArgs eventArgs)
        {
            // Hides the badge once a reward is claimed by hand, undoing what the TaskFinish
            // handler showed.
            m_TaskFinishTagImage.gameObject.SetActive(false);
        }

        private void OnBagReward(object userdata, System.EventArgs eventArgs)
        {
            // userdata must be a boxed bool: true shows the bag button's Tag child and false hides
            // it; any other value makes the cast throw.
            m_BackPackButton.transform.Find("Tag").gameObject.SetActive((bool)userdata);
        }

        #endregion

        #region 生成代码
        public override void InstallField()
        {
            base.InstallField();
            // Paths are relative to the form root and must match the prefab hierarchy; a missing
            // child makes Find return null and the GetComponent call throw.
            m_MoneyLabelTextMeshProUGUI = Transform.Find("Money/MoneyLabel").GetComponent<TextMeshProUGUI>();
            m_BackPackButton = Transform.Find("BackPack").GetComponent<Button>();
            m_BillButton = Transform.Find("Bill").GetComponent<Button>();
            m_TaskButton = Transform.Find("Task").GetComponent<Button>();
            // The task badge is a child of the task button, so it is positioned and deactivated
            // together with that button.
            m_TaskFinishTagImage = Transform.Find("Task/TaskFinishTag").GetComponent<Image>();
            m_MenuButton = Transform.Find("Menu").GetComponent<Button>();
        }

        /// <summary>
        /// This panel has no sub UI groups, so these four group hooks only forward to the base
        /// class.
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
    }
}
