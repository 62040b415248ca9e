/*
 * Runs a bank screen where the player moves money between their cash and their bank balance.
 * InstallField binds every control by hierarchy path and creates the account-info sub-group.
 * OnInit sets the localized labels and click handlers, and OnOpen refreshes the sub-group, the
 * rate tip and the button states before fading the form in. Save and Withdraw each open a dialog
 * with a count control; confirming parses the entered amount and passes it to Ersparnisse or
 * Abheben, then shows a result dialog and refreshes the balances and buttons. The sub-group
 * lifecycle overrides forward each step to the account-info group after the base call.
 */
using System;
using HotFixUIForm.BankPanelNS;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wingjoy.Framework.Runtime;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.UI;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Definition.ConstantVariable;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "BankPanel")]
    public class BankPanel : UIFormBase
    {
        [SerializeField]
        private BankAccountInfoUIGroup m_BankAccountInfoUIGroup;
        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_AliveAgingRateTextMeshProUGUI;
        [SerializeField]
        private Button m_SaveButton;
        [SerializeField]
        private TextMeshProUGUI m_SaveLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_WithdrawButton;
        [SerializeField]
        private TextMeshProUGUI m_WithdrawLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_ReturnButton;

        public override void InstallField()
        {
            base.InstallField();
            // The group is built here and is not taken from the prefab, so InstallField must run
            // before the sub-group and OnOpen calls, which all dereference it.
            m_BankAccountInfoUIGroup = new BankAccountInfoUIGroup();
            // These paths must match the prefab hierarchy: if a path is missing, Transform.Find
            // returns null and the following member access throws.
            m_BankAccountInfoUIGroup.BindGameObject(Transform.Find("Root/Scroll/BankAccountInfo").gameObject);
            m_BankAccountInfoUIGroup.BindParent(this);
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_AliveAgingRateTextMeshProUGUI = Transform.Find("Root/Scroll/Tip/AliveAgingRate").GetComponent<TextMeshProUGUI>();
            m_SaveButton = Transform.Find("Root/Scroll/Viewport/Content/Save").GetComponent<Button>();
            m_SaveLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/Save/SaveLabel").GetComponent<TextMeshProUGUI>();
            m_WithdrawButton = Transform.Find("Root/Scroll/Viewport/Content/Withdraw").GetComponent<Button>();
            m_WithdrawLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/Withdraw/WithdrawLabel").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Each sub-group override calls the base first and then the matching account-info group
        /// method, so that group follows the form's init, update, open and release cycle.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_BankAccountInfoUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_BankAccountInfoUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_BankAccountInfoUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_BankAccountInfoUIGroup.Release();
        }

        /// <summary>
        /// These are fetched on every access, so dialog titles use the localization that is current
        /// when a dialog opens.
        /// </summary>
        private string SaveTitle => CoreMain.Loc.GS("[BankPanelLogic.Save]");

        private string WithdrawTitle => CoreMain.Loc.GS("[BankPanelLogic.Withdraw]");

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Text
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankPanelLogic.Ersparnisse]");
            m_SaveLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankPanelLogic.Save]");
            m_WithdrawLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankPanelLogic.Withdraw]");

            // Clearing the listeners first keeps a repeated OnInit from stacking duplicate
            // handlers on the same button.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() => CoreHotFix.UI.Close(this, null, null), GameObject);
            m_SaveButton.onClick.RemoveAllListeners();
            m_SaveButton.AddListenerWithAudio(OnSaveClick);
            m_WithdrawButton.onClick.RemoveAllListeners();
            m_WithdrawButton.AddListenerWithAudio(OnWithDrawClick);
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            CheckBtnInteractable();
            m_BankAccountInfoUIGroup.Refresh();

            // Desc Refresh
            m_AliveAgingRateTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankAccountInfoUIGroupLogic.SaveRateThisYearFormat]"), (float)Life.CurrentLife.DepositRate * 100f);

            // Because OnOpen is async void, it returns to its caller at this await while the fade
            // continues.
            await UIAnim.ShowFade(GameObject);
        }

        private void CheckBtnInteractable()
        {
            var sa = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            // Save is usable only when the player's cash is positive. For example, cash of 0
            // selects the disabled sprite and turns off the Button component, so clicks are
            // ignored.
            var isInteract = LifePlayer.SelfPlayer.Money.Value > 0;
            m_SaveButton.GetComponent<Image>().sprite = sa.GetSprite(isInteract ? "Bank_DepositOption" : "Bank_DepositOptionDisable");
            m_SaveButton.enabled = isInteract;
            // Withdraw follows the same rule, using the bank balance in place of the player's
            // cash.
            isInteract = Life.CurrentLife.PlayerBank.Money > 0;
            m_WithdrawButton.GetComponent<Image>().sprite = sa.GetSprite(isInteract ? "Bank_WithdrawalOption" : "Bank_WithdrawalOptionDisable");
            m_WithdrawButton.enabled = isInteract;
        }

        private void OnSaveClick()
        {
            // The count control is given the player's current cash as its limit, so the amount
            // offered cannot exceed what the player holds when the dialog opens.
            DialogObject dialog = DialogFactory.Dialog(EnumDialogType.Event,
                EnumDialogStyle.None,
                EnumActivitiesType.Bank
            ).SetTitle(SaveTitle).
            AddText(CoreMain.Loc.GS("[BankPanelLogic.SaveInAccount]")).
            AddCountControl(0, 0, LifePlayer.SelfPlayer.Money.Value, a => { }, out var countControl, 100);
            long.Parse(countControl.Value.text);
            dialog.AddOption(Constant.LocStr.OK, () =>
            {
                // The text is parsed again when OK is pressed, so the value used is whatever the
                // control shows at that moment. If Ersparnisse returns false, the SaveAbort
                // message is shown and the balances are not refreshed.
                if (Life.CurrentLife.Ersparnisse(long.Parse(countControl.Value.text)) is false)
                {
                    DialogFactory.Dialog(EnumDialogType.Failure, EnumDialogStyle.None, EnumActivitiesType.Bank).
                        SetTitle(SaveTitle).
                        AddText(CoreMain.Loc.GS("[BankPanelLogic.SaveAbort]")).Show();
                    return;
                }

                // On success, the confirmed amount is parsed once more and formatted with
                // MoneyFormat into the SaveDesc text.
                DialogFactory.Dialog(EnumDialogType.Failure, EnumDialogStyle.None, EnumActivitiesType.Bank).
                    SetTitle(SaveTitle).AddText(string.Format(CoreMain.Loc.GS("[BankPanelLogic.SaveDesc]"), long.Parse(countControl.Value.text).MoneyFormat())).Show();
                // Refreshing before the button check updates both the displayed balances and the
                // button states. For example, depositing all cash leaves the cash at 0, which
                // disables Save.
                m_BankAccountInfoUIGroup.Refresh();
                CheckBtnInteractable();
            }).AddOption(Constant.LocStr.Cancel).Show();
        }

        private void OnWithDrawClick()
        {
            // Mirrors the save flow, but the count control is limited by the bank balance.
            DialogFactory.Dialog(EnumDialogType.Event,
                EnumDialogStyle.None,
                EnumActivitiesType.Bank
            ).SetTitle(WithdrawTitle).
            AddText(CoreMain.Loc.GS("[BankPanelLogic.WithdrawHeader]")).
            AddCountControl(0, 0, Life.CurrentLife.PlayerBank.Money, a => { }, out var countControl, 100).
            AddOption(Constant.LocStr.OK, () =>
            {
                // A false result from Abheben shows WithdrawAbort and returns without refreshing.
                if (Life.CurrentLife.Abheben(long.Parse(countControl.Value.text)) is false)
                {
                    DialogFactory.Dialog(EnumDialogType.Failure, EnumDialogStyle.None, EnumActivitiesType.Bank).
                        SetTitle(WithdrawTitle).
                        AddText(CoreMain.Loc.GS("[BankPanelLogic.WithdrawAbort]")).Show();
                    return;
                }

                DialogFactory.Dialog(EnumDialogType.Failure, EnumDialogStyle.None, EnumActivitiesType.Bank).
                    SetTitle(WithdrawTitle).AddText(string.Format(CoreMain.Loc.GS("[BankPanelLogic.WithdrawDesc]"), long.Parse(countControl.Value.text).MoneyFormat())).Show();
                // After a withdrawal the cash rises, so Save can become enabled again, and
                // Withdraw becomes disabled if the bank balance reaches 0.
                m_BankAccountInfoUIGroup.Refresh();
                CheckBtnInteractable();
            }).AddOption(Constant.LocStr.Cancel).Show();
        }
    }
}
