/*
 * Wires the profession panel's three action buttons: ask for a raise, ask for a promotion, and
 * resign. Raise and promotion each check a named behavior flag on the current life first. If the
 * flag is already set, they only show a notice. Otherwise they call into LifePlayer for the self
 * player, show a dialog or refresh the owning panel depending on the result, and then set the
 * flag. Resigning goes through a confirm dialog and, on success, leaves the profession screen for
 * the main canvas. Every refresh goes through m_Parent, so it has to be set before one of those
 * paths runs.
 */
namespace HotFixUIForm.ProfessionPanelNS
{
    using Cysharp.Threading.Tasks;
    using CatLib;
    using DG.Tweening;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Definition.ConstantVariable;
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
    
    public partial class BtnAreaUIGroup : UIGroupBase
    {
        /// <summary>
        /// Owning panel that is refreshed after a granted raise, a promotion or a failed
        /// resignation; besides serialization it is also assigned by BindParent.
        /// </summary>
        [SerializeField] private ProfessionPanel m_Parent;
        
        [SerializeField] private Button m_UpSalaryButton;

        [SerializeField] private TextMeshProUGUI m_UpSalaryLabelTextMeshProUGUI;

        [SerializeField] private Button m_UpPositionButton;

        [SerializeField] private TextMeshProUGUI m_UpPositionLabelTextMeshProUGUI;

        [SerializeField] private Button m_QuitJobButton;

        [SerializeField] private TextMeshProUGUI m_QuitJobLabelTextMeshProUGUI;

        /// <summary>
        /// Computed on each read, so every dialog gets the title from the localization lookup at
        /// that moment rather than a value cached at init.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[ProfessionPanel.Title]");

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Clearing the click listeners first keeps a repeated OnInit from stacking a second
            // handler, which would run the whole ask flow twice per click.
            m_UpSalaryButton.onClick.RemoveAllListeners();
            m_UpSalaryButton.AddListenerWithAudio(() =>
            {
                // While IsBehaviorTriggered reports the AskRaiseMoney flag, a click only shows the
                // already-asked notice and changes nothing.
                if (Life.CurrentLife.IsBehaviorTriggered("AskRaiseMoney"))
                {
                    DialogFactory
                        .Dialog()
                        .SetTitle(PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[ProfessionPanel.HadAskForUpSalary]"))
                        .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                }
                else
                {
                    // A true result means the raise was granted, so only the panel's info is
                    // redrawn; false shows the failure notice instead.
                    if (LifePlayer.AskRaiseMoney(LifePlayer.SelfPlayer, true))
                    {
                        m_Parent.RefreshInfo();
                    }
                    else
                    {
                        DialogFactory
                            .Dialog()
                            .SetTitle(PanelDialogTitle)
                            .AddText(CoreMain.Loc.GS("[ProfessionPanel.AskForUpSalaryFailFormat]"))
                            .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                    }

                    // Set after either outcome, so a refused raise also uses up the ask.
                    Life.CurrentLife.TriggerBehavior("AskRaiseMoney");
                }
            });
            
            m_UpPositionButton.onClick.RemoveAllListeners();
            m_UpPositionButton.AddListenerWithAudio(() =>
            {
                if (Life.CurrentLife.IsBehaviorTriggered("AskPromotion"))
                {
                    DialogFactory
                        .Dialog()
                        .SetTitle(PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[ProfessionPanel.HadAskForPromotion]"))
                        .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                }
                else
                {
                    // Unlike the raise, the result is an enum. The three failure results share one
                    // localized format whose placeholder gets the reason text (ability, experience
                    // or years), while Success and TopLevel are handled on their own.
                    LifePlayer.EnumPromotionResult result = LifePlayer.AskForPromotion(LifePlayer.SelfPlayer, true);
                    switch (result)
        			{
           				case LifePlayer.EnumPromotionResult.NoThisJob:
                            DialogFactory
                                .Dialog()
                                .SetTitle(PanelDialogTitle)
                                .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"), CoreMain.Loc.GS("[ProfessionPanel.LackOfAbilityDesc]")))
                                .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                            break;
                        case LifePlayer.EnumPromotionResult.NoEnoughExp:
                            DialogFactory
                                .Dialog()
                                .SetTitle(PanelDialogTitle)
                                .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"), CoreMain.Loc.GS("[ProfessionPanel.LackOfExpDesc]")))
                                .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                            break;
                        case LifePlayer.EnumPromotionResult.NoWorkTime:
                            DialogFactory
                                .Dialog()
                                .SetTitle(PanelDialogTitle)
                                .AddText(string.Format(CoreMain.Loc.GS("[ProfessionPanel.AskPromotionFailFormat]"), CoreMain.Loc.GS("[ProfessionPanel.LackOfYearDesc]")))
                                .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                            break;
                        case LifePlayer.EnumPromotionResult.Success:
                            // A promotion redraws the whole panel via RefreshProfessionPanel, not
                            // just RefreshInfo as after a raise.
                            m_Parent.RefreshProfessionPanel();
                            break;
                        case LifePlayer.EnumPromotionResult.TopLevel:
                            DialogFactory
                                .Dialog()
                                .SetTitle(PanelDialogTitle)
                                .AddText(CoreMain.Loc.GS("[ProfessionPanel.TopLevelDesc]"))
                                .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                            break;
                    }
                    // Reached for every result, including Success, TopLevel and any value without
                    // a case, which shows nothing but still marks the request.
                    Life.CurrentLife.TriggerBehavior("AskPromotion");
                }
            });

            m_QuitJobButton.onClick.RemoveAllListeners();
            m_QuitJobButton.AddListenerWithAudio(() =>
            {
                // The resignation logic sits in the callback handed to the confirm dialog; the
                // confirm text is formatted with the player's full name.
                DialogFactory.ShowConfirmDialog(EnumDialogType.BlackAndWhite, EnumDialogStyle.TitleAndNote, string.Format(CoreMain.Loc.GS("[Confirm.Resignation]"), LifePlayer.SelfPlayer.FullName), () =>
                {
                    if (LifePlayer.SelfPlayer.Resignation())
                    {
                        DialogFactory
                            .Dialog()
                            .SetTitle(PanelDialogTitle)
                            .AddText(CoreMain.Loc.GS("[ProfessionPanel.AskQuitSuccessDesc]"), false, true)
                            .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                        
                        // On success the identity button is messaged to refresh, every open UI is
                        // closed and the main canvas is opened in TopSwitch mode, leaving the
                        // profession screen behind.
                        CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
                        CoreHotFix.UI.CloseAll();
                        CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);    
                    }
                    else
                    {
                        DialogFactory
                            .Dialog()
                            .SetTitle(PanelDialogTitle)
                            .AddText(CoreMain.Loc.GS("[ProfessionPanel.AskQuitFailDesc]"), false, true)
                            .Show(EnumDialogPriorityType.Immediately, null, EnumSfxAudio.Notice);
                        
                        // A failed resignation keeps the panel open and redraws its info.
                        m_Parent.RefreshInfo();
                    }
                });
            });
        }
    }
}
