using CatLib;
using CatLib.EventDispatcher;
using SecondLife.Game.LifeDialog;

namespace SecondLife.UI
{
    /// <summary>
    /// 对话事件面板
    /// What the dialogs and events shown over the panels need to know of the screen: whether the main screen alone is
    /// open, and a way to take away the dialog up.
    /// </summary>
    public static class DialogEventPanel
    {
        /// <summary>True while the main screen is the panel in front (the entrance keeps it).</summary>
        public static bool IsInMainPanel { get; set; }

        /// <summary>Closes the dialog up, if any, without choosing an option.</summary>
        public static void DestroyCurDialogOrEventPrefab()
        {
            App.Make<IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent, null);
        }
    }
}
