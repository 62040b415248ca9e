/*
 * Builds a public-benefit menu of four buttons. Cash donation is handled in this panel, and the
 * other three fade this panel out and then open the donation, community activity and adoption
 * panels. The buttons are created once in OnInit through LoadBenefitBtn, which adds a guard
 * against repeated clicks. OnOpen only sets the title and fades the panel in. A cash donation
 * takes a share of the player's current money set by the chosen tier and is refused once the
 * YearDonateMoney behavior has been triggered.
 */
using System;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(nameof(GeneralActivityUIForm))]
    public class PublicBenefitPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Buttons are created here rather than in OnOpen, so they are built only once per form
        /// instance.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            DonateMoney();
            DonateStuff();
            CommunityActivity();
            ChildWelfare();
        }
        
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_TitleLabelTextMeshProUGUI.text = "公益窗口";
            await UIAnim.ShowFade(GameObject);
        }


        private void DonateMoney()
        {
            // isOpenPanel is false, so this button skips the fade-out and its dialogs appear over
            // the panel.
            LoadBenefitBtn("Img_DonateMoney", "DonateMoney", "捐赠现金", () =>
            {
                if (Life.CurrentLife.IsBehaviorTriggered("YearDonateMoney"))
                {
                    DialogFactory.Dialog()
                        .SetTitle("捐赠现金")
                        .AddText("今年已经参加过捐款了，明年再来吧！")
                        .Show(priorityType: EnumDialogPriorityType.Exhibition);
                    return;
                }
                
                // Only zero or negative money is refused. A small positive balance passes and can
                // floor down to a donation of 0.
                if (LifePlayer.SelfPlayer.Money.Value <= 0)
                {
                    DialogFactory.Dialog()
                        .SetTitle("捐赠现金")
                        .AddText("您的现金不足以支付这次捐款")
                        .Show(priorityType: EnumDialogPriorityType.Exhibition);
                    return;
                }
                
                DialogFactory.Dialog()
                    .SetTitle("捐赠现金")
                    .AddText("感谢您参加公益活动，请问您要捐赠多少钱？")
                    .AddOption("乐善好施", () =>
                    {
                        // Each tier passes a share of current money, a minimum amount for the full
                        // virtue reward, and the virtue range to draw from.
                        GeneralDonate(0.25f, 100, new Vector2Int(3, 5));
                    })
                    .AddOption("仗义疏财", () =>
                    {
                        GeneralDonate(0.5f, 1000, new Vector2Int(5, 7));
                    })
                    .AddOption("慷慨解囊", () =>
                    {
                        GeneralDonate(0.75f, 10000, new Vector2Int(7, 10));
                    })
                    .AddOption("馨其所有", () =>
                    {
                        GeneralDonate(1f, 100000, new Vector2Int(15, 25));
                    })
                    .AddOption(Constant.LocStr.ISee)
                    .Show(priorityType: EnumDialogPriorityType.Exhibition);
            },ac:true,isOpenPanel:false);
        }

        /// <summary>
        /// The amount is floor(money × percent). Virtue is drawn from virtueRange unless the amount
        /// is below min, in which case it is 1. For example, with 3000 money the second tier gives
        /// 1500, which is at least 1000, so virtue is 5–7. With 1500 money it gives 750, so virtue
        /// is 1.
        /// </summary>
        void GeneralDonate(float percent,long min,Vector2Int virtueRange)
        {
            var money = Mathf.FloorToInt(LifePlayer.SelfPlayer.Money.Value * percent);

            #region 判断捐款情况，给予基本的捐助美德
            var virtue = CustomHelper.RandomInRange(virtueRange);
            // 当前捐款如果达不到最低值，只获得1的values值
            if (money < min)
            {
                virtue = 1;
            }
            #endregion
            
            // The behavior is triggered only after a tier is chosen, so closing the dialog with
            // the plain option leaves the donation available.
            LifePlayer.SelfPlayer.MoneyModifyEvent(-money);
            LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Virtue", virtue, virtue);
            Life.CurrentLife.TriggerBehavior("YearDonateMoney");
            Life.CurrentLife.HistoryRecordAdd("我捐赠了" + money.MoneyFormat() + "元");
            DialogFactory.Dialog().SetTitle("捐赠现金").AddText("您成功捐赠了" + money.MoneyFormat() + "元").Show(priorityType: EnumDialogPriorityType.Exhibition);
            //世界改变
            LifeEventHelper.CommonwealValueModifyEvent(LifePlayer.SelfPlayer, money);
        }

        private void DonateStuff()
        {
            LoadBenefitBtn("Img_DonateStuff", "DonateStuff", "捐赠物品", () =>
            {
                CoreHotFix.UI.Open<DonationPanel>();
            },true);
        }
        
        private void CommunityActivity()
        {
            LoadBenefitBtn("Img_CommunityActivity", "CommunityActivity", "社区活动", () =>
            {
                CoreHotFix.UI.Open<CommunityActivityPanel>();
            },true);
        }
        
        private void ChildWelfare()
        {
            LoadBenefitBtn("Img_ChildWelfare", "ChildWelfare", "儿童福利院", () =>
            {
                CoreHotFix.UI.Open<AdoptPanel>();
            },true);
        }
        
        /// <summary>
        /// isClicking is captured per button, so clicks that arrive while the fade-out is awaited
        /// are ignored. The flag is cleared before the callback runs. When isOpenPanel is false
        /// nothing is awaited, so the guard has no effect.
        /// </summary>
        void LoadBenefitBtn(string spName, string label, string btnLabel, Action cb, bool ac = true,bool ena = true,bool isOpenPanel = true)
        {
            bool isClicking = false;
            LoadGenericButton(iconAtlas.GetSprite(spName),label, async () =>
            {
                if (isClicking) return;
                isClicking = true;
                if (isOpenPanel)
                {
                    await UIAnim.HideFade(GameObject);
                }
                isClicking = false;
                cb?.Invoke();
            });

            // The new button is fetched back from CacheItems by the same label string so its text
            // and state can be set.
            var btn = CacheItems[label];
            btn.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = btnLabel;
            btn.SetButtonState(ac,ena);
        }
    }
}
