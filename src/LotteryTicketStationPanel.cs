/*
 * Runs a lottery station screen with buttons to buy a ticket, cash in tickets, open the rules tip
 * and go back. The buy dialog shows a price that depends on a talent percentage, offers a renumber
 * option and, at most until the behaviour is marked triggered, an ad-backed lucky-number purchase.
 * The buy and cash-in work is done by the LotteryBuyItem and LotteryCrashItem embedded in each
 * dialog, and each item gets a reference to its dialog after Show. Cash-in first collects the
 * player's eligible tickets and falls back to a warning when there are none.
 */
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeDialogDefine;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.UI;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeStore;
using SecondLife.Game.LifeCustomTip;
using static Wingjoy.Framework.Runtime.CoreMain;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "LotteryTicketStationPanel")]
    public class LotteryTicketStationPanel : UIFormBase
    {
        [SerializeField]
        private Button m_btnBuyButton = default;

        [SerializeField]
        private Button m_btnCrashButton = default;

        [SerializeField]
        private Button m_rulesBtnButton = default;

        [SerializeField]
        private Button m_ReturnButton = default;

        /// <summary>
        /// Binds the buttons by hierarchy path, so these paths must match the prefab or the lookups
        /// fail before any listener is added.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_btnBuyButton = this.Transform.Find("Root/btnBuy").GetComponent<UnityEngine.UI.Button>();
            this.m_btnCrashButton = this.Transform.Find("Root/btnCrash").GetComponent<UnityEngine.UI.Button>();
            this.m_rulesBtnButton = this.Transform.Find("Root/rulesTitle/Text (TMP)/rulesBtn").GetComponent<UnityEngine.UI.Button>();
            this.m_ReturnButton = this.Transform.Find("Return").GetComponent<UnityEngine.UI.Button>();
        }

        /// <summary>
        /// The sub-group hooks only forward to the base class because this panel has no sub-groups.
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The return handler closes this panel through the UI manager, and the GameObject is
            // passed along with the handler.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
            CustomHelper.AddListenerWithAudio(m_btnBuyButton, LotteryTicketBuyDialog);
            CustomHelper.AddListenerWithAudio(m_btnCrashButton, LotteryTicketCrashDialog);
            CustomHelper.AddListenerWithAudio(m_rulesBtnButton, () => { CustomTipFactory.Show<LifeLotteryRules>(); });
        }

        /// <summary>
        /// async void because the lifecycle override cannot return a task; the fade runs after the
        /// base open.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// The localized title is read once, when the panel object is constructed, and reused by
        /// both cash-in dialogs.
        /// </summary>
        private string crashTitle = Loc.GS("[Lottery.CrashTitle]");
        /// <summary>
        /// Reused between calls and cleared at the start of each GetLotteryInfo.
        /// </summary>
        private List<LotteryData> lotteryDatas = new();

        private void GetLotteryInfo()
        {
            lotteryDatas.Clear();
            for (int i = 0; i < CurrentLife.HoldItems.Count; i++)
            {
                // A held item counts only if it is a LotteryData with ProductTime equal to 1 and
                // LotteryPrize still None.
                if (CurrentLife.HoldItems[i] is LotteryData lotteryData && lotteryData.ProductTime == 1 && lotteryData.LotteryPrize == EnumLotteryPrize.None)
                {
                    lotteryDatas.Add(CurrentLife.HoldItems[i] as LotteryData);
                }
            }
        }

        private void LotteryTicketBuyDialog()
        {
            // The integer product is divided by 100f and later cast to int. With a percent of 10,
            // 200 * 110 = 22000, and 22000 / 100 gives 220.
            float price = 200 * (100 + (int)CurrentLife.TalentValue.SpecialCaiPiaoKuangRen.LowLotteryPricePercent) / 100f;

            var dia = DialogFactory.
                Dialog(EnumDialogType.Normal, EnumDialogStyle.Lottery1, EnumActivitiesType.None);
            dia.
                SetTitle(Loc.GS("[LotteryTicketStation.Buy]")).
                AddLotteryBuyItem(out LotteryBuyItem lotteryBuy).
                AddText(string.Format(Loc.GS("[Lottery.CostMoney]"), (int)price)).
                AddOption(Loc.GS("[Lottery.Renum]"), lotteryBuy.OnBtnNext, EnumEventType.None, false).
                AddOption(Constant.LocStr.OK, () =>
                {
                    lotteryBuy.BuyLottery(dia, false);
                }, EnumEventType.None, false);
            // The ad option needs the behaviour to be untriggered and the player's money to cover
            // the truncated price. Triggering it after the purchase means later dialogs leave this
            // option out.
            if (!CurrentLife.IsBehaviorTriggered(nameof(Constant.Behavior.AdLotteryBuy)) && SelfPlayer.Money.Value >= (int)price)
            {
                dia.AddAdOption("标记为幸运号码", "彩票幸运号", () =>
                {
                    lotteryBuy.BuyLottery(dia, true);
                    CurrentLife.TriggerBehavior(nameof(Constant.Behavior.AdLotteryBuy));
                });
            }
            dia.AddOption(Constant.LocStr.Cancel);

            // Runs after every option, Cancel included, has been added, so each one gets the
            // colour tag around its label.
            for (int i = 0; i < dia.Options.Count; i++)
            {
                TextMeshProUGUI text = dia.Options[i].gameObject.transform.Find("Text").GetComponent<TextMeshProUGUI>();

                text.text = "<color=#97403B>" + text.text + "</color>";
            }
            dia.Show(priorityType: EnumDialogPriorityType.CurrentLife);
            // The buy item gets its dialog only after Show, so it must not rely on dialogObject
            // before then.
            lotteryBuy.dialogObject = dia;
        }

        private void LotteryTicketCrashDialog()
        {
            GetLotteryInfo();

            // An empty list means no ticket passed the filter, so a warning is shown instead of
            // the cash-in dialog.
            if (lotteryDatas.Count == 0)
            {
                DialogFactory.Dialog(EnumDialogType.Warning, EnumDialogStyle.Normal, EnumActivitiesType.None)
                    .SetTitle(crashTitle)
                    .AddText(Loc.GS("[Lottery.CannotCrash]"))
                    .Show();
            }
            else
            {
                var dia = DialogFactory.
                Dialog(EnumDialogType.Normal, EnumDialogStyle.Lottery1, EnumActivitiesType.None);
                LotteryCrashItem lotteryCrash;

                dia
                    .SetTitle(crashTitle)
                    .AddLotteryCrashItem(out lotteryCrash)
                    .Show(priorityType: EnumDialogPriorityType.CurrentLife);
                // As with buying, the crash item gets its dialog reference only after Show.
                lotteryCrash.diaCrashLottery = dia;
            }
        }
    }
}
