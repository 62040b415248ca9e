/*
 * Lets the player plan a wedding by picking a venue, a guest scope, a honeymoon destination and a
 * payment method from four dropdowns, shows the running cost, and on confirmation charges the
 * money, applies relationship and attribute changes, then opens WeddingPanel. OnInit wires the
 * buttons and dropdown listeners. OnOpen reads whether the proposal was urged and resets the three
 * cost-bearing selections. Each dropdown change stores a 1-based selection and recomputes the
 * three per-category cost fields that OnReadyClick later charges. Declining fades the panel out,
 * and in the urged case it lowers the partner's favorability and shows a refusal dialog before
 * closing and releasing the form.
 */
using System;
using System.Collections.Generic;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace HotFixUIForm
{
    /// <summary>
    /// GeneratorEditor 工具生成代码，请不要删除此注释
    /// </summary>
    [UIPrefabName(Name = "WeddingPlanPanel")]
    public class WeddingPlanPanel : UIFormBase
    {
        #region Generator

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private Image m_RootImage;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_CostTextMeshProUGUI;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private Button m_ReadyButton;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private Button m_LetMeThinkButton;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private TMP_Dropdown m_DropdownChoosePlaceTMP_Dropdown;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private TMP_Dropdown m_DropdownChoosePeopleTMP_Dropdown;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private TMP_Dropdown m_DropdownChooseHoneyMoonPlaceTMP_Dropdown;

        /// <summary>
        /// 直接拿到自身引用组件
        /// </summary>
        [SerializeField] private TMP_Dropdown m_DropdownPayWayTMP_Dropdown;
        /// <summary>
        /// 安装数据组件
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each lookup walks the prefab hierarchy by path under Root; if a path does not match,
            // Transform.Find returns null and the chained GetComponent call throws, so renaming a
            // child in the prefab requires updating the path here.
            m_RootImage = (Image) Transform.Find("Root").GetComponent<Image>();
            m_CostTextMeshProUGUI = (TextMeshProUGUI) Transform.Find("Root/Cost").GetComponent<TextMeshProUGUI>();
            m_ReadyButton = (Button) Transform.Find("Root/Ready").GetComponent<Button>();
            m_LetMeThinkButton = (Button) Transform.Find("Root/LetMeThink").GetComponent<Button>();
            m_DropdownChoosePlaceTMP_Dropdown = (TMP_Dropdown) Transform.Find("Root/DropdownChoosePlace")
                .GetComponent<TMP_Dropdown>();
            m_DropdownChoosePeopleTMP_Dropdown = (TMP_Dropdown) Transform.Find("Root/DropdownChoosePeople")
                .GetComponent<TMP_Dropdown>();
            m_DropdownChooseHoneyMoonPlaceTMP_Dropdown = (TMP_Dropdown) Transform
                .Find("Root/DropdownChooseHoneyMoonPlace").GetComponent<TMP_Dropdown>();
            m_DropdownPayWayTMP_Dropdown = (TMP_Dropdown) Transform.Find("Root/DropdownPayWay")
                .GetComponent<TMP_Dropdown>();
        }

        /// <summary>
        /// 初始化子面板群组
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 更新子面板群组
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子面板群组
        /// </summary>
        /// <param name="userData">用户自定义数据</param>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 释放子面板群组
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        #endregion

        #region Main

        /// <summary>
        /// Resolved from the CatLib container on every access rather than cached, so each use asks
        /// App for the current IFixedRandom binding.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        /// <summary>
        /// Selections are stored 1-based: dropdown index 0 becomes 1. The switches below handle
        /// Place and People as 1 to 4, City as 1 to 8 and PayWay as 1 to 3.
        /// </summary>
        private int MarriagePlace = 1;
        private int MarriagePeople = 1;
        private int MarriageCity = 1;
        private int PayWay = 1;
        public override void OnOpen(object userData)
        {
            base.OnOpen(null);
            // A null userData means the panel was opened without urging; any other value must be a
            // boxed bool, or the cast throws InvalidCastException.
            if (userData == null)
            {
                isUrge = false;
            }
            else
            {
                isUrge = (bool) userData;
            }

            // Resetting before refreshing makes the cost text show the first option of each
            // category: 3000 + 3500 + 0 = 6500. PayWay is not reset and keeps its last value.
            InitUI();
            RefreshMarrigePlanCost();
            // GetOrAddComponent adds a CanvasGroup if none exists, and raycasts are re-enabled so
            // the buttons and dropdowns accept input on each open.
            GameObject.GetOrAddComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public override void OnInit(object userData)
        {
            base.OnInit(null);
            // The dropdown listeners below are added without removing earlier ones, so they rely
            // on OnInit running once per panel instance, unlike BindBtns, which clears first.
            BindBtns();
            m_DropdownChoosePlaceTMP_Dropdown.onValueChanged.AddListener(value =>
            {
                // Example: choosing the third venue entry gives index 2, so MarriagePlace is 3 and
                // the venue cost becomes 70000.
                MarriagePlace = value + 1;
                RefreshMarrigePlanCost();
            });
            m_DropdownChoosePeopleTMP_Dropdown.onValueChanged.AddListener(value =>
            {
                MarriagePeople = value + 1;
                RefreshMarrigePlanCost();
            });
            m_DropdownChooseHoneyMoonPlaceTMP_Dropdown.onValueChanged.AddListener(value =>
            {
                MarriageCity = value + 1;
                RefreshMarrigePlanCost();
            });
            m_DropdownPayWayTMP_Dropdown.onValueChanged.AddListener(value =>
            {
                // The payment method does not change the price, so no cost refresh is needed here;
                // it only picks the branch in OnReadyClick.
                PayWay = value + 1;
            });
            // Fills the cost text once at init, before the first OnOpen recomputes it.
            RefreshMarrigePlanCost();
        }

        private void InitUI()
        {
            MarriagePlace = 1;
            MarriagePeople = 1;
            MarriageCity = 1;
        }

        private long SumMoney = 0;
        /// <summary>
        /// Computes a weighted sum of the selection numbers and writes it into the cost text; for
        /// example, city 2, people 3 and place 4 give 20000 + 3000 + 400 = 23400. The amount
        /// charged on confirmation comes from the per-category cost fields instead.
        /// </summary>
        private void CalMarriageMoney()
        {
            SumMoney = MarriageCity * 10000 + MarriagePeople * 1000 + MarriagePlace * 100;
            m_CostTextMeshProUGUI.text =
                string.Format(CoreMain.Loc.GS("[CostFormat]"),
                    CustomHelper.MoneyFormat<long>(SumMoney));
        }

        public LifePlayer currentPlayer;
        public LifePlayer marriagePlayer;

        private void BindBtns()
        {
            // Clearing listeners before adding keeps exactly one click handler on each button,
            // even if BindBtns runs again.
            m_ReadyButton.onClick.RemoveAllListeners();

            m_ReadyButton.AddListenerWithAudio(OnReadyClick);
            m_LetMeThinkButton.onClick.RemoveAllListeners();
            m_LetMeThinkButton.AddListenerWithAudio(
                async () =>
                {
                    // The fade-out is awaited first so the panel disappears visibly before the
                    // partner reaction dialog appears and the form is closed.
                    await UIAnim.HideFade(GameObject);
                    RejectInfluence();
                    // Raises the dialog system's hide event so the dialog item that led to this
                    // panel is dismissed along with it.
                    App.Make<IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent);
                    CoreHotFix.UI.Close(this);
                    // Release runs one Update frame after Close rather than in the same frame.
                    await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
                    CoreHotFix.UI.Release<WeddingPlanPanel>();
                });
        }

        /// <summary>
        /// Only an urged proposal has a cost for declining: the partner's Favorability changes by a
        /// value drawn from FixedRandom with bounds -5 and -10, and a refusal dialog is shown. It
        /// assumes SelfPlayer.Lover is non-null.
        /// </summary>
        private void RejectInfluence()
        {
            if (isUrge)
            {
                int value = FixedRandom.Range(-5, -10);
                LifePlayer wife = LifePlayer.SelfPlayer.Lover;
                LifeEventHelper.ModifyPropertyValueEvent(wife, "Favorability", value, value, -1, -1);
                // The localized format receives the partner's appellation name twice, for
                // placeholders {0} and {1}.
                string message = string.Format(CoreMain.Loc.GS("[NPC.WifeWeddingRefuse]"),
                    wife.GetAppellationName(),
                    wife.GetAppellationName());
                DialogFactory.Dialog(EnumDialogType.Dialog)
                    .SetTitle(CoreMain.Loc.GS("[NPC.ProposeTitle]"))
                    .AddText(message)
                    .Show();
            }
        }
        private void ApplicationImpact(LifePlayer player, string attribute, int value)
        {
        }

        /// <summary>
        /// Applies the wedding's consequences in three independent passes: venue and honeymoon
        /// mostly affect the partner, while guest scope affects living relatives and others. Each
        /// random amount is drawn with FixedRandom, and the same drawn value is passed as both
        /// value arguments of ModifyPropertyValueEvent.
        /// </summary>
        private void MarrigePlanInfluence()
        {
            // Resolves the appellation groups that define who counts as a relative, friend or
            // family member when guests are collected.
            FamilyDatabase familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();
            List<EnumAppellation> relativesAppellation =
                familyDatabase.GetAppellationGroupByName(ConstantVariable.Constant.LocStr.Relative);
            List<EnumAppellation> friendAppellation =
                familyDatabase.GetAppellationGroupByName(ConstantVariable.Constant.LocStr.Friend);
            List<EnumAppellation> familyMemberAppellation =
                familyDatabase.GetAppellationGroupByName(ConstantVariable.Constant.LocStr.FamilyMember);

            List<LifePlayer> mary = LifePlayer.SelfPlayer.GetPlayers(relativesAppellation);
            // Venue 1 costs the partner 15 favorability, venue 2 has no effect, venue 3 adds 15
            // only for the four listed personality names, and venue 4 adds a random amount drawn
            // with bounds 10 and 15.
            switch (MarriagePlace)
            {
                case 1:
                    LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", -15, -15, -1, -1);
                    break;
                case 2:
                    break;
                case 3:
                    // Matching is by exact personality Name string, so a personality with any
                    // other name gets no bonus from venue 3.
                    if (LifePlayer.SelfPlayer.Lover.CurrentPersonality.Name == "恋人" || LifePlayer.SelfPlayer.Lover.CurrentPersonality.Name == "教皇" ||
                        LifePlayer.SelfPlayer.Lover.CurrentPersonality.Name == "女祭司" || 
                        LifePlayer.SelfPlayer.Lover.CurrentPersonality.Name == "月亮")
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", 15, 15, -1, -1);
                    }

                    break;
                case 4:
                    {
                        int value = FixedRandom.Range(10, 15);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", value, value, -1, -1);
                        break;
                    }
            }

            // Every guest-scope case rebuilds the candidate list, so the list fetched before the
            // venue switch is not what these loops use. Dead players are always skipped.
            switch (MarriagePeople)
            {
                case 1:
                    // Guest scope 1 rewards only living relatives whose appellation is Lover,
                    // Sister or Brother, with a separate random draw per person.
                    mary = LifePlayer.SelfPlayer.GetPlayers(relativesAppellation);
                    for (int i = 0; i < mary.Count; i++)
                    {
                        if (!mary[i].IsDead)
                        {
                            if (mary[i].Appellation == EnumAppellation.Lover ||
                                mary[i].Appellation == EnumAppellation.Sister ||
                                mary[i].Appellation == EnumAppellation.Brother)
                            {
                                int value = FixedRandom.Range(5, 10);
                                LifeEventHelper.ModifyPropertyValueEvent(mary[i], "Favorability", value, value, -1, -1);
                            }
                        }
                    }

                    break;
                case 2:
                    // Guest scope 2 rewards every living relative, with no appellation filter.
                    mary = LifePlayer.SelfPlayer.GetPlayers(relativesAppellation);
                    for (int i = 0; i < mary.Count; i++)
                    {
                        if (!mary[i].IsDead)
                        {
                            {
                                int value = FixedRandom.Range(5, 10);
                                LifeEventHelper.ModifyPropertyValueEvent(mary[i], "Favorability", value, value, -1, -1);
                            }
                        }
                    }

                    break;
                case 3:
                    // Guest scope 3 widens the list to relatives plus friends but rewards only
                    // Lover and Sister appellations, so friends gain nothing unless they carry one
                    // of those appellations.
                    mary = LifePlayer.SelfPlayer.GetPlayers(relativesAppellation);
                    mary.AddRange(LifePlayer.SelfPlayer.GetPlayers(friendAppellation));
                    for (int i = 0; i < mary.Count; i++)
                    {
                        if (!mary[i].IsDead)
                        {
                            if (mary[i].Appellation == EnumAppellation.Lover ||
                                mary[i].Appellation == EnumAppellation.Sister)
                            {
                                int value = FixedRandom.Range(5, 10);
                                LifeEventHelper.ModifyPropertyValueEvent(mary[i], "Favorability", value, value, -1, -1);
                            }
                        }
                    }

                    break;
                case 4:
                    {
                        int cou = FixedRandom.Range(5, 10);
                        // Guest scope 4 combines relatives, friends and family members. AddRange
                        // does not remove duplicates, so a player who appears in more than one
                        // group receives one draw per appearance.
                        mary = LifePlayer.SelfPlayer.GetPlayers(relativesAppellation);
                        mary.AddRange(LifePlayer.SelfPlayer.GetPlayers(friendAppellation));
                        mary.AddRange(LifePlayer.SelfPlayer.GetPlayers(familyMemberAppellation));
                        for (int i = 0; i < mary.Count; i++)
                        {
                            if (!mary[i].IsDead)
                            {
                                // Each living guest gets a separate draw with bounds 15 and 20,
                                // larger than the bounds used by the smaller guest scopes.
                                int value = FixedRandom.Range(15, 20);
                                LifeEventHelper.ModifyPropertyValueEvent(mary[i], "Favorability", value, value, -1, -1);
                            }
                        }

                        break;
                    }
            }

            // Honeymoon choice 1 lowers partner favorability by 15. Choices 2 to 4 give both
            // partners the same Mood gain. Choice 5 gives a larger shared Mood gain plus 5
            // favorability. Choices 6, 7 and 8 add favorability and one shared gain each to EQ,
            // Looks and IQ.
            switch (MarriageCity)
            {
                case 1:
                    LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", -15, -15, -1, -1);
                    break;
                case 2:
                case 3:
                case 4:
                    {
                        // One value is drawn and applied to both the partner and the player, so
                        // both receive the same increase.
                        int value = FixedRandom.Range(3, 5);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Mood", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Mood", value, value, -1, -1);
                        break;
                    }
                case 5:
                    {
                        int value = FixedRandom.Range(7, 10);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Mood", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Mood", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", 5, 5, -1, -1);
                        break;
                    }
                case 6:
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", 5, 5, -1, -1);
                        int value = FixedRandom.Range(3, 5);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "EQ", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "EQ", value, value, -1, -1);
                        break;
                    }
                case 7:
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", 10, 10, -1, -1);
                        int value = FixedRandom.Range(3, 5);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Looks", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Looks", value, value, -1, -1);
                        break;
                    }
                case 8:
                    {
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "Favorability", 10, 10, -1, -1);
                        int value = FixedRandom.Range(3, 5);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer.Lover, "IQ", value, value, -1, -1);
                        LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "IQ", value, value, -1, -1);
                        break;
                    }
            }
        }
        /// <summary>
        /// Per-category costs are kept from the last refresh; OnReadyClick charges their sum, so
        /// they must be recomputed after every selection change. The switches have no default case,
        /// so an out-of-range selection keeps the previous cost.
        /// </summary>
        int marriagePlaceCost = 0;
        int marriagePeopleCost = 0;
        int marriageCityCost = 0;
        /// <summary>
        /// Maps each 1-based selection to a fixed price and displays the total. Example: venue 2,
        /// guests 3 and honeymoon 5 give 35000 + 50000 + 35000 = 120000.
        /// </summary>
        private void RefreshMarrigePlanCost()
        {
            switch (MarriagePlace)
            {
                case 1:
                    marriagePlaceCost = 3000;
                    break;
                case 2:
                    marriagePlaceCost = 35000;
                    break;
                case 3:
                    marriagePlaceCost = 70000;
                    break;
                case 4:
                    marriagePlaceCost = 150000;
                    break;
            }

            switch (MarriagePeople)
            {
                case 1:
                    marriagePeopleCost = 3500;
                    break;
                case 2:
                    marriagePeopleCost = 30000;
                    break;
                case 3:
                    marriagePeopleCost = 50000;
                    break;
                case 4:
                    marriagePeopleCost = 100000;
                    break;
            }

            switch (MarriageCity)
            {
                case 1:
                    marriageCityCost = 0;
                    break;
                case 2:
                    marriageCityCost = 10000;
                    break;
                case 3:
                    marriageCityCost = 10000;
                    break;
                case 4:
                    marriageCityCost = 10000;
                    break;
                case 5:
                    marriageCityCost = 35000;
                    break;
                case 6:
                    marriageCityCost = 50000;
                    break;
                case 7:
                    marriageCityCost = 70000;
                    break;
                case 8:
                    marriageCityCost = 130000;
                    break;
            }

            // The largest possible total is 150000 + 100000 + 130000 = 380000, well within int
            // range for MoneyFormat<int>.
            m_CostTextMeshProUGUI.text =
                string.Format(CoreMain.Loc.GS("[CostFormat]"),
                    CustomHelper.MoneyFormat<int>(marriageCityCost + marriagePeopleCost + marriagePlaceCost));
        }
        private bool isUrge;

        /// <summary>
        /// Charges the planned cost by the chosen payment method. Any failure returns early and
        /// leaves the panel open; on success it closes and releases the panel, applies the wedding
        /// effects and opens WeddingPanel.
        /// </summary>
        private async void OnReadyClick()
        {
            long playerMoney = LifePlayer.SelfPlayer.Money.Value;
            // The sum is widened to long so it compares directly with the long balances used by
            // the cash and bank checks.
            long money = marriageCityCost + marriagePeopleCost + marriagePlaceCost;
            switch (PayWay)
            {
                case 1:
                    // Cash payment succeeds when the total does not exceed the player's money, so
                    // an exact balance is accepted and leaves zero.
                    if (marriageCityCost + marriagePeopleCost + marriagePlaceCost > playerMoney)
                    {
                        DialogFactory.Dialog(EnumDialogType.Bargaining)
                            .SetTitle(CoreMain.Loc.GS("[WeddingPlan]"))
                            .AddText(CoreMain.Loc.GS("[Wedding.LackMoney]"))
                            .AddOption(ConstantVariable.Constant.LocStr.LetMeThink)
                            .Show();
                        return;
                    }
                    else
                    {
                        LifePlayer.SelfPlayer.MoneyModifyEvent(-(marriageCityCost + marriagePeopleCost + marriagePlaceCost));
                    }
                    break;
                //账户
                case 2:
                    // Bank payment records a card transfer event for the negative amount, updates
                    // the bank balance, and saves the event list through IEventStore, which keeps
                    // the logged transfer and the balance change together.
                    if (Life.CurrentLife.PlayerBank.Money >= money)
                    {
                        List<IEvent> events = WingjoyEventCache.GetEventList();
                        EventBankTransfer eventBankTransfer =
                            WingjoyEventsFactory.CreateEvent<EventBankTransfer>(LifePlayer.SelfPlayer.ID);
                        eventBankTransfer.FillDataUseCard(-money);
                        Life.CurrentLife.PlayerBank.MoneyInOut(-money, false);
                        events.Add(eventBankTransfer);
                        App.Make<IEventStore>().Save(events);
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Dialog)
                            .SetTitle("婚礼计划")
                            .AddText("银行账号内存款不足以举行婚礼")
                            .Show();
                        return;
                    }

                    break;
                case 3:
                    // A loan is possible only where the current city offers the Loaning activity.
                    // The value 3 is passed to Loan as its third argument, and a false result
                    // returns without a message from this method.
                    if (LifePlayer.SelfPlayer.CurrentCityDefinition.AviliableActivities
                        .Contains(EnumActivitiesType.Loaning))
                    {
                        int date = 3;
                        bool isLoan = Life.CurrentLife.Loan("举办婚礼", money, date);
                        if (isLoan)
                        {
                            DialogFactory.Dialog(EnumDialogType.Dialog)
                                .SetTitle("婚礼计划")
                                .AddText("贷款举行婚礼成功")
                                .Show();

                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        DialogFactory.Dialog(EnumDialogType.Dialog)
                            .SetTitle("婚礼计划")
                            .AddText("当地无银行，无法贷款")
                            .Show();
                        return;
                    }
                    break;
                default:

                    break;
            }

            // Release again waits one Update frame after Close, matching the decline path.
            CoreHotFix.UI.Close<WeddingPlanPanel>();
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            CoreHotFix.UI.Release<WeddingPlanPanel>();

            // Effects are applied after the panel is released; they read this instance's selection
            // fields, which stay readable because they are ordinary C# fields.
            MarrigePlanInfluence();
            
            // WeddingPanel receives a positional list in the order partner, venue, guest scope,
            // honeymoon, all as the 1-based selection numbers.
            CoreHotFix.UI.Open<WeddingPanel>(OpenMode.TopSwitch, new List<object>()
            {
                LifePlayer.SelfPlayer.Lover, MarriagePlace, MarriagePeople, MarriageCity
            });
        }

        #endregion
    }
}
