/*
 * A negotiation hall screen that lists the crop supply orders for the current year, or the single
 * order the player holds. The player can sign, supply or end an order from here. LoadMarketItems
 * rebuilds the whole scroll list each time it is called: on open, after an ad refresh, after
 * signing and after ending an order. That keeps the view in step with the player's held order,
 * which decides which of the two layouts is built. Signing goes through DiaCropsOrderShow, which
 * checks the farm's fame level first and then shows the contract terms. Each action sends a crop
 * order event before the list is rebuilt.
 */
using System.Collections.Generic;
using DG.Tweening;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.API;
using CatLib;
using SecondLife.UI;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeAudio;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;

using System;
using Object = UnityEngine.Object;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.HotFix;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using TMPro;
using SecondLife.Game.LifeFarm;
using UnityEngine.UI;
using UnityEngine;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class NegotiationHallPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Prefab for one order card, loaded by name in OnInit.
        /// </summary>
        public GameObject cropOrderItem;
        /// <summary>
        /// Prefab for the submit and end-order buttons shown under a held order.
        /// </summary>
        public GameObject generalFarmButton;

        /// <summary>
        /// Orders on offer this year. They are read again on each rebuild, so changes made by a
        /// refresh or a signing show up.
        /// </summary>
        List<CropsOrderData> cropsOrderDatas;
        public FarmingSeriesDatabase farmingSeriesDatabase;
        /// <summary>
        /// Ad button under CropOrderTip. Its listener is added once in OnInit, so it does not stack
        /// up across rebuilds.
        /// </summary>
        Button adButton;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = "洽谈大厅";
            cropOrderItem = DatabaseSet.GetAsset<GameObject>("CropOrderItem");
            farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");

            adButton = m_ScrollScrollRect.transform.Find("CropOrderTip/AdBtn").GetComponent<Button>();

            adButton.AddListenerWithAudio(() =>
            {
                // After the reward ad, a Refresh event with no order data asks for a new set of
                // orders, and the list is then rebuilt to show them.
                CustomHelper.ShowReward("刷新农场订单", () =>
                {
                    LifeEventHelper.CropOrderEvent(LifePlayer.SelfPlayer, EnumCropsOrderState.Refresh, null);
                    LoadMarketItems();
                });
            });
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            cropsOrderDatas = Life.CurrentLife.YearsCropsOrderData;
            LoadMarketItems();
        }
        void LoadMarketItems()
        {
            m_ScrollScrollRect.transform.Find("CropOrderTip").gameObject.SetActive(true);
            cropsOrderDatas = Life.CurrentLife.YearsCropsOrderData;
            // All earlier cards and buttons are cleared first. Their listeners go with them, so
            // each rebuild starts with no leftover handlers.
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            // AddListenerWithAudio is called on each rebuild; earlier runtime listeners on this
            // button are cleared first so they do not accumulate.
            m_ScrollScrollRect.transform.Find("CropOrderTip/Sign").GetComponent<Button>().onClick.RemoveAllListeners();
            m_ScrollScrollRect.transform.Find("CropOrderTip/Sign").GetComponent<Button>().AddListenerWithAudio(() => {
                DialogFactory.Dialog(EnumDialogType.OnlyText).SetTitle("保证金机制").AddText("签约订单需要支付一笔保证金，当完成了这个订单的所有供货年数时，返还保证金，若订单时间内有一年没有完成的话，订单立刻作废且没收保证金，订单是从第二年执行，签订单当年不会需求！").Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DIALOG_CLOSE);
            });
            // The ad refresh is offered only when the player holds no order, or when the held
            // order's state is Jump. This uses the same test that picks the order-list layout
            // below.
            adButton.gameObject.SetActive(LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData == null || LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsOrderState == EnumCropsOrderState.Jump);
            if (LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData == null || LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData.CropsOrderState == EnumCropsOrderState.Jump)
            {
                for (int i = 0; i < cropsOrderDatas.Count; i++)
                {
                    // The loop declares the order and its text as new locals on each pass, so each
                    // card's click handler works with its own order and not the last one in the
                    // list.
                    var data = cropsOrderDatas[i];
                    string des = "需求物品：";
                    foreach (var item in data.CropsNeeds)
                    {
                        des += item.Key + "x"; ;
                        // Each need adds its key, an "x" and the first amount in its value list,
                        // with a trailing space. An order needing two crops therefore gives two
                        // such entries after the label.
                        des += CustomHelper.MoneyFormat(item.Value[0]) + " ";
                    }
                    
                    string years = string.Format("({0}年)", data.Years);
                    GameObject cropsOrderItemInts = Object.Instantiate(cropOrderItem, m_ScrollScrollRect.content);
                    cropsOrderItemInts.transform.Find("Bg/Lable").GetComponent<TextMeshProUGUI>().text = des;
                    cropsOrderItemInts.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name + years;
                    if (data.CropsOrderLevel != EnumFameLevel.None)
                    {
                        // The fame level's enum value picks which badge child to show. For
                        // example, a value of 2 turns on LevelBg/Level2.
                        int lvNum = (int)data.CropsOrderLevel;
                        cropsOrderItemInts.transform.Find(string.Format("LevelBg/Level{0}",lvNum)).gameObject.SetActive(true);
                    }
                    cropsOrderItemInts.GetComponent<Button>().AddListenerWithAudio(() => {
                        DiaCropsOrderShow(data, des);
                    });
                }

            }
            else
            {
                var data = LifePlayer.SelfPlayer.HoldFarmData.HoldOrderData;
                string des = "需求物品：";
                foreach (var item in data.CropsNeeds)
                {
                    des += item.Key + "x"; ;
                    des += CustomHelper.MoneyFormat(item.Value[0]) + " ";
                }
                string years = string.Empty;
                // Remaining years are total years minus accepted years. For example, 3 years with
                // 1 accepted shows 3 in total and 2 left. With 3 of 3 accepted it shows the
                // wording that the order ends this year.
                if (data.Years - data.AcceptYears>0)
                {
                    years = string.Format("(持续{0}年，剩余{1}年)", data.Years, data.Years - data.AcceptYears);
                }
                else
                {
                    years = string.Format("(持续{0}年，今年结束)", data.Years);
                }
                GameObject cropsOrderItemInts = Object.Instantiate(cropOrderItem, m_ScrollScrollRect.content);
                cropsOrderItemInts.transform.Find("Bg/Lable").GetComponent<TextMeshProUGUI>().text = des;
                cropsOrderItemInts.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = data.Name + years;
                if (data.CropsOrderLevel != EnumFameLevel.None)
                {
                    int lvNum = (int)data.CropsOrderLevel;
                    cropsOrderItemInts.transform.Find(string.Format("LevelBg/Level{0}", lvNum)).gameObject.SetActive(true);
                }
                GameObject farmButton = Object.Instantiate(generalFarmButton, m_ScrollScrollRect.content);
                farmButton.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "提交货物";
                // The submit button stays on screen but cannot be pressed once the order's state
                // is Successed.
                if(data.CropsOrderState == EnumCropsOrderState.Successed)
                {
                    farmButton.GetComponent<Button>().interactable = false;
                }   
                farmButton.GetComponent<Button>().AddListenerWithAudio(() => {
                    // An order with no accepted years has only just been signed, so supplying it
                    // is refused with a message that it takes effect next year.
                    if(data.AcceptYears == 0)
                    {
                        DialogFactory.Dialog(EnumDialogType.OnlyText).SetTitle(data.Name).AddText("该订单明年开始生效").Show(EnumDialogPriorityType.Normal,sfxAudio: EnumSfxAudio.DIALOG_CLOSE);
                        return;
                    }

                    CoreHotFix.UI.Open<SubCropOrderPanel>(OpenMode.TopSwitch);
                });

                GameObject bt = Object.Instantiate(generalFarmButton, m_ScrollScrollRect.content);
                bt.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = "终止订单";
                bt.GetComponent<Button>().AddListenerWithAudio(() => {
                    DialogFactory.Dialog().SetTitle(data.Name).AddText($"终止订单将不会退还保证金，确定终止订单吗？").AddOption(Constant.LocStr.OK, () =>
                    {
                        // Ending an order sends the same Refresh event used by the ad, but with
                        // this order and the fail flag set. The dialog text tells the player that
                        // the deposit is kept in this case.
                        LifeEventHelper.CropOrderEvent(LifePlayer.SelfPlayer, EnumCropsOrderState.Refresh, data, isTayFail: true);
                        LoadMarketItems();
                    }, isClose: true).AddOption(Constant.LocStr.Cancel, null, isClose: true).Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DIALOG_CLOSE);
                });
                
            }


        }



        void DiaCropsOrderShow(CropsOrderData data,string des)
        {
            FarmingSeriesDatabase farmingSeriesDatabase = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            //是否满足签约要求
            if(data.CropsOrderLevel > LifePlayer.SelfPlayer.HoldFarmData.FameLevel)
            {
                DialogFactory.Dialog(EnumDialogType.OnlyText).SetTitle(data.Name).AddText($"需要农场名气等级达到{farmingSeriesDatabase.GetFameLevelName(data.CropsOrderLevel)}").Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DIALOG_CLOSE);
                return;
            }




            // The contract shows the yearly payment and its total over the order's years. For
            // example, a yearly profit of 1000 over 3 years shows 3000. The deposit amount is
            // shown in a separate slot.
            DialogFactory.Dialog().SetTitle(data.Name)
                .AddText($"订单持续{data.Years}年，每年向{data.OrderMasterName}提供一批优质的需求货品")
                .AddText($"{des}","ContractNeedGoods")
                .AddText($"每完成一次供货，即可获得一笔约定货款，约定货款每年<color=red>{CustomHelper.MoneyFormat(data.YearProfit)}元，共{CustomHelper.MoneyFormat(data.YearProfit * data.Years)}元</color>")
                .AddText($"订单全部完成后会退还保证金")
                .AddText($"订单生效期间若有一次供货未能完成则保证金不再退还并立刻结束订单")
                .AddText($"{ CustomHelper.MoneyFormat(data.Bond)}元", "ContractGold")
                .AddOption("签约", () => {
                        // Signing sends a SignUp event with this order and then rebuilds the list.
                        // If the player now holds the order, the held-order layout replaces the
                        // list of offers.
                        LifeEventHelper.CropOrderEvent(LifePlayer.SelfPlayer, EnumCropsOrderState.SignUp, data, true);
                        LoadMarketItems();
                    }, isClose: true)
                .AddOption(Constant.LocStr.Cancel, null, isClose: true)
                .Show(EnumDialogPriorityType.Normal, sfxAudio: EnumSfxAudio.DIALOG_CLOSE);
        }



    }
}
