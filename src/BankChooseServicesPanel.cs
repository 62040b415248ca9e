/*
 * Shows a bank hub with three service buttons that open the savings, loan and financial panels.
 * The buttons are built once in OnInit, while each OnOpen re-checks whether every service is
 * available in the current city and then hands bank activity events to UIActivityEventHelper.
 * Because the check runs only in OnOpen, it always works on buttons that already exist.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using static SecondLife.Game.LifeDialog.DialogFactory;
using CatLib;
using SecondLife.Game.LifeDialog;
using SecondLife.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class BankChooseServicesPanel : GeneralActivityUIForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.Bank;
            LoadServiceItems();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CheckServiceItems();
            // Runs after CheckServiceItems, so activity events are handled once the buttons'
            // availability has been updated.
            await App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.Bank);
        }

        private void LoadServiceItems()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_SavingsIcon"), "Ersparnisse", () =>
            {
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<BankPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
            }, sfxAudio:EnumSfxAudio.Action_DepoistMoney);
            
            // No sfxAudio is passed here, so this button uses whatever default LoadGenericButton
            // declares, unlike the other two buttons.
            LoadGenericButton(iconAtlas.GetSprite("Img_loanIcon"), "Loan", () =>
            {
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<BankLoanPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
            });

            LoadGenericButton(iconAtlas.GetSprite("Img_InvestmentIcon"), "BankFinancial", () =>
            {
                Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<BankFinancialPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
            }, sfxAudio:EnumSfxAudio.Action_DepoistMoney);
        }

        private void CheckServiceItems()
        {
            // Each key matches the name its button was given in LoadServiceItems; the localized
            // string is passed alongside it to CheckActivityInCity.
            var key = "Ersparnisse";
            var date = CoreMain.Loc.GS("[BankChooseServicesPanel.Ersparnisse]");
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.Bank, }, isOnlyContain: false);

            key = "Loan";
            date = CoreMain.Loc.GS("[BankChooseServicesPanel.Loan]");
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.Bank, }, isOnlyContain: false);

            // This service is checked against the FinancialManagement activity type rather than
            // Bank, with the localization key named ManageMoney.
            key = "BankFinancial";
            date = CoreMain.Loc.GS("[BankChooseServicesPanel.ManageMoney]");
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.FinancialManagement, }, isOnlyContain: false);
        }
    }
}
