using System;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 对话框工厂
    /// Makes dialogs. The kind, style, activity and animation choose the dialog's look in the game (prefab,
    /// frame, background, entry animation); that is art, which this build does not draw, so they do not change
    /// what a dialog holds or does.
    /// </summary>
    public static class DialogFactory
    {
        /// <summary>A new dialog to build and Show.</summary>
        /// <param name="defaultStyleParam">When above 0, the dialog closes itself that many seconds after it comes
        /// up, choosing its Auto or TimeOut option if it has one.</param>
        /// <param name="id">Every caller passes null.</param>
        public static DialogObject Dialog(EnumDialogType dialogType = EnumDialogType.Normal, EnumDialogStyle dialogStyle = EnumDialogStyle.Default,
            EnumActivitiesType activitiesType = EnumActivitiesType.None, EnumAnimType animType = EnumAnimType.Default, int defaultStyleParam = 0, string id = null)
        {
            return new DialogObject(defaultStyleParam);
        }

        /// <summary>Shows a dialog with a confirm option labelled button, which runs confirmAction, and Cancel.</summary>
        public static void ShowConfirmDialog(EnumDialogType dialogType = EnumDialogType.Normal, EnumDialogStyle dialogStyle = EnumDialogStyle.Default,
            string button = null, Action confirmAction = null)
        {
            Dialog(dialogType, dialogStyle)
                .AddOption(button, confirmAction)
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }
    }
}
