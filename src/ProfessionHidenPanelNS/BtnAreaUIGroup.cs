/*
 * Builds the button strip for asking for a raise, asking for a promotion and quitting the job, and
 * wires each button once in OnInit. The raise and promotion handlers use the current life's
 * behavior flags as a once-only guard: they check the flag, call into LifePlayer, show a dialog
 * for the outcome, then set the flag. Quitting goes through a confirmation dialog first. On
 * success it signals the rest of the UI and switches to the main canvas; on failure it asks the
 * bound parent panel to refresh its job info. InstallField must have resolved the child
 * components, and BindParent must have run, before these handlers fire.
 */
namespace HotFixUIForm.ProfessionHidenPanelNS
{
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Game.LifeAudio;
    using SecondLife.Game.LifeDialog;
    using SecondLife.Helper;
    using SecondLife.UI;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;

    public class BtnAreaUIGroup : UIGroupBase
    {
        [SerializeField]
        private ProfessionHidenPanel m_Parent;
        [SerializeField]
        private Button m_UpSalaryButton;
        [SerializeField]
        private TextMeshProUGUI m_UpSalaryLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_UpPositionButton;
        [SerializeField]
        private TextMeshProUGUI m_UpPositionLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_QuitJobButton;
        [SerializeField]
        private TextMeshProUGUI m_QuitJobLabelTextMeshProUGUI;

        /// <summary>
        /// Looked up again through the localizer on each access, so every dialog built below gets
        /// the title in the current language.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[ProfessionPanel.Title]");

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Clears existing handlers first, so a second OnInit replaces the click behavior
            // instead of stacking another copy that would open duplicate dialogs.
            this.m_UpSalaryButton.onClick.RemoveAllListeners();
            this.m_UpSalaryButton.AddListenerWithAudio(() =>
            {
                // Once the "AskRaiseMoney" behavior is set, every later press only shows the
                // already-asked notice and returns before LifePlayer is called again.
                if(Life.CurrentLife.IsBehaviorTriggered("AskRaiseMoney"))
                {
                    DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                            EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                        .SetTitle(this.PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[ProfessionPanel.HadAskForUpSalary]")).Show(EnumDialogPriorityType.Middle,
                            sfxAudio: EnumSfxAudio.Choose);
                    return;
                }

                // A false result shows the failure dialog; a true result shows no dialog here.
                if(!LifePlayer.AskRaiseMoney(LifePlayer.SelfPlayer, true))
                {
                    DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                            EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                        .SetTitle(this.PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[ProfessionPanel.AskForUpSalaryFailFormat]")).Show(EnumDialogPriorityType.Middle,
                            sfxAudio: EnumSfxAudio.Choose);
                }

                // Set whether the request succeeded or failed, so each press that reaches this
                // point uses up the single attempt.
                Life.CurrentLife.TriggerBehavior("AskRaiseMoney");
            });
            this.m_UpPositionButton.onClick.RemoveAllListeners();
            this.m_UpPositionButton.AddListenerWithAudio(() =>
            {
                // Works like the raise guard, but uses the separate "AskPromotion" flag, so asking
                // for a raise does not block asking for a promotion.
                if(Life.CurrentLife.IsBehaviorTriggered("AskPromotion"))
                {
                    DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                            EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                        .SetTitle(this.PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[ProfessionPanel.HadAskForPromotion]")).Show(EnumDialogPriorityType.Middle,
                            sfxAudio: EnumSfxAudio.Choose);
                    return;
                }

                // Each outcome picks its own dialog. The three failure cases share one format
                // string and insert a different localized reason into it. A result value not
                // listed here falls through with no dialog, but the flag below is still set.
                switch(LifePlayer.AskForPromotion(LifePlayer.SelfPlayer, true))
                {
                    case LifePlayer.EnumPromotionResult.Illegal:
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle)
                            .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"),
                                CoreMain.Loc.GS("[ProfessionPanel.LackOfAbilityDesc]"))).Show(EnumDialogPriorityType.Middle,
                                sfxAudio: EnumSfxAudio.Choose);
                        break;
                    case LifePlayer.EnumPromotionResult.LackOfExp:
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle)
                            .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"),
                                CoreMain.Loc.GS("[ProfessionPanel.LackOfExpDesc]"))).Show(EnumDialogPriorityType.Middle,
                                sfxAudio: EnumSfxAudio.Choose);
                        break;
                    case LifePlayer.EnumPromotionResult.LackOfCareerYear:
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle)
                            .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"),
                                CoreMain.Loc.GS("[ProfessionPanel.LackOfYearDesc]"))).Show(EnumDialogPriorityType.Middle,
                                sfxAudio: EnumSfxAudio.Choose);
                        break;
                    // This case passes inline text to AddText directly rather than a Loc key, so
                    // it is shown unchanged in every language.
                    case LifePlayer.EnumPromotionResult.NewProject:
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle).AddText("你已被调到新的项目组了，熟悉一下新的工作内容吧！").Show(
                            EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Choose);
                        break;
                    case LifePlayer.EnumPromotionResult.TopLevel:
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle).AddText(CoreMain.Loc.GS("[ProfessionPanel.TopLevelDesc]"))
                            .Show(EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Choose);
                        break;
                }

                // Set after the switch for every outcome, including TopLevel and any unlisted
                // result.
                Life.CurrentLife.TriggerBehavior("AskPromotion");
            });
            this.m_QuitJobButton.onClick.RemoveAllListeners();
            this.m_QuitJobButton.AddListenerWithAudio(() =>
            {
                // The player's full name is formatted into the confirm button label. Resignation
                // runs only inside confirmAction, so cancelling the dialog leaves the job
                // untouched.
                DialogFactory.ShowConfirmDialog(button: string.Format(CoreMain.Loc.GS("[Confirm.Resignation]"),
                    LifePlayer.SelfPlayer.FullName), confirmAction: () =>
                {
                    string desc;
                    if(LifePlayer.SelfPlayer.Resignation())
                    {
                        desc = CoreMain.Loc.GS("[ProfessionPanel.AskQuitSuccessDesc]");
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle)
                            .AddText(desc, false, true).Show(EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Choose);
                        // Sent before the panel switch so that listeners update the identity
                        // button even though this panel is about to be replaced.
                        CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
                        CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
                    }
                    else
                    {
                        desc = CoreMain.Loc.GS("[ProfessionPanel.AskQuitFailDesc]");
                        DialogFactory.Dialog(EnumDialogType.ConfirmDialog, EnumDialogStyle.Normal,
                                EnumActivitiesType.DialogAction, EnumAnimType.Right, 0, null)
                            .SetTitle(this.PanelDialogTitle)
                            .AddText(desc, false, true).Show(EnumDialogPriorityType.Middle, sfxAudio: EnumSfxAudio.Choose);
                        // On failure the player stays on this panel, so the parent re-reads the
                        // job data. This needs BindParent to have been called, otherwise m_Parent
                        // is null here.
                        this.m_Parent.RefreshJobInfo();
                    }
                });
            });
        }

        /// <summary>
        /// Resolves each serialized field by its child path under this group's Transform. If a path
        /// is missing, Transform.Find returns null and the GetComponent call after it throws, so
        /// these strings must match the hierarchy exactly.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_UpSalaryButton = this.Transform.Find("UpSalary").GetComponent<Button>();
            this.m_UpSalaryLabelTextMeshProUGUI = this.Transform.Find("UpSalary/UpSalaryLabel")
                .GetComponent<TextMeshProUGUI>();
            this.m_UpPositionButton = this.Transform.Find("UpPosition").GetComponent<Button>();
            this.m_UpPositionLabelTextMeshProUGUI = this.Transform.Find("UpPosition/UpPositionLabel")
                .GetComponent<TextMeshProUGUI>();
            this.m_QuitJobButton = this.Transform.Find("QuitJob").GetComponent<Button>();
            this.m_QuitJobLabelTextMeshProUGUI = this.Transform.Find("QuitJob/QuitJobLabel")
                .GetComponent<TextMeshProUGUI>();
        }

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

        /// <summary>
        /// Supplies the panel that the quit-failure path calls back into. It must be set before the
        /// quit button can be confirmed.
        /// </summary>
        public virtual void BindParent(ProfessionHidenPanel parent)
        {
            this.m_Parent = parent;
        }
    }
}
