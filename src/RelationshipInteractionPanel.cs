/*
 * Shows interaction options for one character, passed as userData on open, and hosts three
 * sub-groups: the info list, a training window and a wedding-plan window. InstallField binds the
 * sub-groups and controls from named child transforms. The Init, Update, Open and Dispose
 * overrides forward each step to all three groups in the same order. On open, the panel may also
 * roll a pocket-money request when the character's appellation is Boy or Girl, recording that
 * child in a per-life trigger list capped at three. Callbacks added through SetCloseCallBck run
 * once on close and are then dropped.
 */
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.UI;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Definition.ConstantVariable;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;

namespace HotFixUIForm
{
    public class RelationshipInteractionPanel : UIFormBase
    {
        /// <summary>
        /// 当前界面正在展示的玩家
        /// </summary>
        public LifePlayer CurrentPlayer;

        /// <summary>
        /// This is a multicast delegate that grows through SetCloseCallBck, and OnClose invokes it
        /// and then clears it.
        /// </summary>
        private Action closeCallback = null;

        /// <summary>
        /// 是否是消除家书好感界面
        /// </summary>
        public bool isSignArtClass;

        #region 绑定的UI对象

        [SerializeField] private RelationshipInteractionPanelNS.InfoUIGroup m_InfoUIGroup;
        [SerializeField] private RelationshipInteractionPanelNS.TrainWindowUIGroup m_TrainWindowUIGroup;
        [SerializeField] private RelationshipInteractionPanelNS.WeddingPlanWindowUIGroup m_WeddingPlanWindowUIGroup;
        
        [SerializeField] private ScrollRect m_ScrollScrollRect;
        [SerializeField] private Button m_ReturnButton;

        #endregion

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            // Existing listeners are removed before adding, so a repeated init does not stack
            // return handlers.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                // The info group's UI message registrations are cancelled before the form closes.
                m_InfoUIGroup.CancelRegistryUIMsgAction();
                CoreHotFix.UI.Close(this);
            }, GameObject);
            
        }

        /// <summary>
        /// Being async void, this returns to the caller at the first await, while the fade runs
        /// over the task that InitData returns.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // CurrentPlayer must be assigned before the calls below, which read it.
            CurrentPlayer = userData as LifePlayer;
            m_InfoUIGroup.Open();
            // The pocket-money check runs before the fade starts, so its dialog can appear while
            // the info list is still loading.
            CheckChildRequestMoney();
            await GameObject.ShowFade(m_InfoUIGroup.InitData(m_ScrollScrollRect));
        }

        public override void OnClose(object userData, Action closeComplete)
        {
            // The callbacks run before the info group closes, and clearing them stops a later
            // close from running them again.
            closeCallback?.Invoke();
            closeCallback = null;
            m_InfoUIGroup.Close();
            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// This key stores a life-wide list of the child IDs that have already had a pocket-money
        /// roll.
        /// </summary>
        private string ChildRequestMoney = "ChildRequest";

        /// <summary>
        /// 设置面板关闭回调
        /// </summary>
        /// <param name="action"></param>
        public void SetCloseCallBck(Action action)
        {
            // Because of +=, every registration runs on close, and registering the same action
            // twice runs it twice.
            closeCallback += action;
        }
        
        /// <summary>
        /// 检测子女请求给零花钱
        /// </summary>
        private void CheckChildRequestMoney()
        {
            // The guards apply in order: the appellation is Boy or Girl, the age is 5 to 16
            // inclusive, the player has at least 1000 money, and both are in the same area.
            if (CurrentPlayer.Appellation != EnumAppellation.Boy && CurrentPlayer.Appellation != EnumAppellation.Girl)
            {
                return;
            }
            if (CurrentPlayer.Age.Value < 5 || CurrentPlayer.Age.Value > 16)
            {
                return;
            }
            if (SelfPlayer.Money.Value < 1000)
            {
                return;
            }
            
            if(!SelfPlayer.IsPlayerSameCurrentArea(CurrentPlayer))
                return;

            var behaviourData = CurrentLife.GetTriggerBehaviorUserData(ChildRequestMoney);

            // At most three distinct children per life get a roll, and reopening for the same
            // child never rolls again. For example, with [7, 9] stored, child 12 becomes the third
            // entry and rolls, and a later child 15 returns early.
            if (behaviourData is List<int> behaviourPlayers)
            {
                if (behaviourPlayers.Count >= 3)
                {
                    return;
                }
                if (behaviourPlayers.Contains(CurrentPlayer.ID))
                {
                    return;
                }
                // The ID is stored before the roll, so a child counts toward the cap even when no
                // request appears.
                behaviourPlayers.Add(CurrentPlayer.ID);
                CurrentLife.TriggerBehavior(ChildRequestMoney, behaviourPlayers);
                CheckRequestMoney();
            }
            else
            {
                // Any stored data that is not a List<int>, including none on the first trigger, is
                // replaced by a new list holding only this child.
                var newBehaviourPlayers = new List<int>();
                newBehaviourPlayers.Add(CurrentPlayer.ID);
                CurrentLife.TriggerBehavior(ChildRequestMoney, newBehaviourPlayers);
                CheckRequestMoney();
            }
        }
        
        private void CheckRequestMoney()
        {
            var random = App.Make<IFixedRandom>();
            // The request dialog appears only when the drawn value is 20 or less.
            var value = random.Range(0, 100, true);
            if (value <= 20)
            {
                
                var description = string.Format("{0}的{1}，给点零花钱吧！",
                    DatabaseSet.GetDatabase<DescriptionDatabase>().GetGiveMoneyDes(SelfPlayer.Gender),
                    SelfPlayer.Gender == EnumGender.Female
                        ? CustomHelper.GetDescribe(EnumAppellation.Daughter)
                        : CustomHelper.GetDescribe(EnumAppellation.Son));
                
                var money = 100L;
                // The count control is built from 100 and the player's current money, with a step
                // of 100.
                DialogFactory.Dialog(default(EnumDialogType)).SetTitle("给点零花钱").AddText(description).AddCountControl(100L, 100L, SelfPlayer.Money.Value, a =>
                {
                }, out var countControl, step:100).AddOption("打赏了", () =>
                {
                    // The amount is read from the control's text when the option is clicked.
                    // long.Parse throws if that text is not a plain integer.
                    money = long.Parse(countControl.Value.text);
                    CurrentPlayer.GiveMoney(money);
                    var toDes = string.Format("你的{0}可怜巴巴地找到你，问你要点零花钱。你对那副小表情实在没有抵抗力，给了{1}{2}元", CurrentPlayer.GetAppellationName(), CurrentPlayer.GenderProxy, CustomHelper.MoneyFormat(money));
                    DialogFactory.Dialog().SetTitle("零花钱").AddText(toDes, false, true).Show();
                }, eventType: EnumEventType.Pop).AddOption(ConstantVariable.Constant.LocStr.Refuse, () =>
                {
                    // Refusing only shows a message, and no money moves.
                    var toDes = string.Format("你考虑良久，还是狠心拒绝了{0}的零花钱要求", CurrentPlayer.GetAppellationName());
                    DialogFactory.Dialog().SetTitle("零花钱").AddText(toDes, false, true).Show();
                }, eventType: EnumEventType.Pop).Show();
            }
        }
        
        /// <summary>
        /// 打开属性窗口
        /// </summary>
        public void OpenPropertyWindow(Button button)
        {
            // The player and the clicked button are passed together as the KeyValuePair userData
            // that PropertyWindow receives.
            CoreHotFix.UI.Open<PropertyWindow>(OpenMode.Cover, new KeyValuePair<LifePlayer, Button>(CurrentPlayer, button));
        }

        public void OpenTrainWindow(List<LifePlayer.DoingFamilyTrainingThing> things)
        {
            m_TrainWindowUIGroup.Open(things);
        }

        public void OpenWeddingPlanWindow()
        {
            m_WeddingPlanWindowUIGroup.Open(CurrentPlayer);
        }
        
        /// <summary> 
        /// 绑定UI对象到变量 
        /// </summary> 
        /// <returns></returns>
        public override void InstallField()
        {
            base.InstallField();
            m_InfoUIGroup = new RelationshipInteractionPanelNS.InfoUIGroup();
            // Each path must exist under this form, because Transform.Find returns null and the
            // following .gameObject or GetComponent call would then throw.
            m_InfoUIGroup.BindGameObject(Transform.Find("Root/Info").gameObject);
            m_InfoUIGroup.BindParent(this);
            m_TrainWindowUIGroup = new RelationshipInteractionPanelNS.TrainWindowUIGroup();
            m_TrainWindowUIGroup.BindGameObject(Transform.Find("TrainWindow").gameObject);
            m_TrainWindowUIGroup.BindParent(this);
            m_WeddingPlanWindowUIGroup = new RelationshipInteractionPanelNS.WeddingPlanWindowUIGroup();
            m_WeddingPlanWindowUIGroup.BindGameObject(Transform.Find("WeddingPlanWindow").gameObject);
            m_WeddingPlanWindowUIGroup.BindParent(this);
            m_ScrollScrollRect = Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }
        
        /// <summary> 
        /// 初始化UI子节点 
        /// </summary> 
        /// <param name="userData"></param>
        /// <returns></returns>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            // The same three groups receive every lifecycle step here and in the overrides below,
            // so a new group must be added to all four methods.
            m_InfoUIGroup.OnInit(userData);
            m_TrainWindowUIGroup.OnInit(userData);
            m_WeddingPlanWindowUIGroup.OnInit(userData);
        }

        /// <summary> 
        /// 刷新UI子节点 
        /// </summary> 
        /// <returns></returns>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_InfoUIGroup.OnUpdate();
            m_TrainWindowUIGroup.OnUpdate();
            m_WeddingPlanWindowUIGroup.OnUpdate();
        }
        
        /// <summary> 
        /// 打开UI子节点 
        /// </summary> 
        /// <param name="userData"></param>
        /// <returns></returns>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_InfoUIGroup.OnFormOpen(userData);
            m_TrainWindowUIGroup.OnFormOpen(userData);
            m_WeddingPlanWindowUIGroup.OnFormOpen(userData);
        }

        /// <summary> 
        /// 卸载UI子节点 
        /// </summary> 
        /// <returns></returns>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_InfoUIGroup.Release();
            m_TrainWindowUIGroup.Release();
            m_WeddingPlanWindowUIGroup.Release();
        }
    }
}
