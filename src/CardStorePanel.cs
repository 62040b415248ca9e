/*
 * Builds a card shop on the shared GeneralActivityUIForm. OnInit adds four generic buttons, each
 * under a string key, and after each one SetBtn finds that button in CacheItems to set its label
 * and state. The card-pack button opens a purchase dialog. Its price and stock come from
 * CustomHelper.AutoRecordBehavior under fixed keys, and a confirmed purchase opens
 * OpenCardPackPanel. The buy-card button opens BuyGameCardPanel, and the two remaining buttons are
 * shown but not interactable.
 */
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Helper;
using Object = UnityEngine.Object;
using CatLib;
using WingjoyEventSource.Runtime.API;
using TMPro;
using SecondLife.Game.LifeDialog;
using UnityEngine.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class CardStorePanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Each Load method registers its key through LoadGenericButton before SetBtn reads
        /// CacheItems with that same key, so the two calls must stay in this order.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            LoadBuyCardPack();
            LoadBuyCard();
            LoadSignUpGame();
            LoadCardGameHelp();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The title is set on every open rather than once in OnInit.
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BuyGameCardPanel.CardShopT]");
        }
        
        private void LoadBuyCardPack()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_BuyCardPack"), "BuyCardPack", () =>
            {
                // Called with bounds 700 and 800 under the key "RandomCardPackPrice".
                int singlePrice = SecondLife.Helper.CustomHelper.AutoRecordBehavior("RandomCardPackPrice", 700, 800);
                              
                // 随机读库存 保存 直接读取随机库存
                bool buyHaveADSOption = false;
                // With buyHaveADSOption false, the bounds passed are 1 and 3.
                int leftCount = SecondLife.Helper.CustomHelper.AutoRecordBehavior("CardPackKuCun",
                    buyHaveADSOption ? 10 : 1, buyHaveADSOption ? 15 : 3);
                
                // The dialog fills cost and buy through the out parameters further down, and the
                // count callback reads them through the closure.
                TextMeshProUGUI cost = null;
                // Starts at 1, the same first value given to the count control.
                int targetCount = 1;
                Button buy = null;
                DialogObject dialogObject = DialogFactory.Dialog(
                        SecondLife.API.EnumDialogType.NormalUI,
                        SecondLife.API.EnumDialogStyle.Default,
                        SecondLife.API.EnumActivitiesType.MallCard)
                    .SetTitle(CoreMain.Loc.GS("[CardStorePanel.HeroCardT]"))
                    .AddImageAfterTitle(iconAtlas.GetSprite("Img_CardPackIcon"))
                    .AddText(CoreMain.Loc.GS("[CardStorePanel.HeroCardTip]"))
                    .AddText(string.Format(CoreMain.Loc.GS("[RealEstatePanel.SellPriceFormat]"), CustomHelper.MoneyFormat(singlePrice))
                        , "ItemPriceBox")
                    .AddText(string.Format(CoreMain.Loc.GS("[CardStorePanel.HeroCardStockSur]"), leftCount));
                // With stock left the dialog offers a count picker and a buy option; otherwise it
                // shows a sold-out text and an ad option.
                if(leftCount>0)
                {
                    dialogObject
                        .AddItemInfoCountControl(1, 0, leftCount, (count) =>
                        {
                            // For example, picking 2 packs at a price of 750 shows 1,500 as the
                            // total, as formatted by MoneyFormat. A count of 0 disables the buy
                            // button.
                            targetCount = (int)count;
                            cost.text = string.Format(CoreMain.Loc.GS("[BookStore.BuyFormat]"), targetCount,
                                CoreMain.Loc.GS("[CardStorePanel.UnitBao]"), CustomHelper.MoneyFormat(targetCount * singlePrice));
                            if(buy!=null)
                            {
                                buy.interactable = targetCount > 0;
                            }
                        }, out SecondLife.UI.CountControl countController)
                        .AddText(string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"), CustomHelper.MoneyFormat(targetCount * singlePrice)),
                            out cost, false, TextAlignmentOptions.Center, 700f)
                        .AddOption(SecondLife.Definition.ConstantVariable.Constant.LocStr.Buy, SecondLife.API.EnumEventType.Default, out buy,
                            () =>
                            {
                                // The dialog closes and the opening panel appears only when
                                // BuyCardPack returns true. The chosen count is passed to that
                                // panel as its argument.
                                if (targetCount > 0 && SecondLife.Data.Life.CurrentLife.BuyCardPack(targetCount, targetCount * singlePrice))
                                {
                                    dialogObject.Close();
                                    CoreHotFix.UI.Open<OpenCardPackPanel>(mode: OpenMode.TopSwitch, arg: targetCount);
                                }
                            }, false, true)
                        .AddOption(SecondLife.Definition.ConstantVariable.Constant.LocStr.Cancel)
                        .Show(SecondLife.UI.EnumDialogPriorityType.Bottom, sfxAudio: SecondLife.Game.LifeAudio.EnumSfxAudio.Button);
                    // After Show, the total text is set with TotalMoneyFormat, while the count
                    // callback later uses BuyFormat.
                    cost.text = string.Format(CoreMain.Loc.GS("[BookStore.TotalMoneyFormat]"),
                        CustomHelper.MoneyFormat(targetCount * singlePrice));
                }
                else
                {
                     // No purchase option is added on this branch.
                     dialogObject
                        .AddText(CoreMain.Loc.GS("[CardStorePanel.BuyCardSellEmpty]"))
                         .AddAdOption(CoreMain.Loc.GS("[CardStorePanel.BuyCardPurchase]"), "卡包广告加库存", () =>
                         {
                             // 读取广告加库存的范围 再次随机刷新库存
                             CustomHelper.AutoModifyBehavior("CardPackKuCun", App.Make<IFixedRandom>().Range(2, 3, true));
                         })
                        .AddOption(SecondLife.Definition.ConstantVariable.Constant.LocStr.Cancel)
                        .Show(SecondLife.UI.EnumDialogPriorityType.Bottom, sfxAudio: SecondLife.Game.LifeAudio.EnumSfxAudio.Button); 
                }
            }, SecondLife.API.EnumGenericButtonBg.RoundCorners);
            // The card-pack button is both active and interactable.
            SetBtn("BuyCardPack", CoreMain.Loc.GS("[CardStorePanel.BuyCardBagT]"), true, true);
        }
        private void LoadBuyCard()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_BuyCard"), "BuyCard", () =>
            {
                CoreHotFix.UI.Open<BuyGameCardPanel>(mode: OpenMode.TopSwitch);
            }, SecondLife.API.EnumGenericButtonBg.RoundCorners);
            //item3按钮-抢购点卷
            SetBtn("BuyCard", CoreMain.Loc.GS("[CardStorePanel.BuyCardT]"), true, true);
        }

        private void LoadSignUpGame()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CardSignUpGame"), "SignUpGame", () =>
            {
          
            }, SecondLife.API.EnumGenericButtonBg.RoundCorners);
            // The sign-up button is active but not interactable.
            SetBtn("SignUpGame", CoreMain.Loc.GS("[CardStorePanel.SignCardMatch]"), true, false);
        }
        
        private void LoadCardGameHelp()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CardGameHelp"), "CardGameHelp", () =>
            {
            }, SecondLife.API.EnumGenericButtonBg.RoundCorners);
            // The help button is also active but not interactable.
            SetBtn("CardGameHelp", CoreMain.Loc.GS("[CardStorePanel.CardMatchHelp]"), true, false);
        }
        
        /// <summary>
        /// 设置按钮状态和文本
        /// </summary>
        private void SetBtn(string key, string btnLabel, bool active = true, bool inter = true)
        {
            // The key must match the one passed to LoadGenericButton.
            Button set = CacheItems[key];
            set.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = btnLabel;
            //设置按钮状态
            CustomHelper.SetButtonState(set, active, inter);
        }
    }
} 
