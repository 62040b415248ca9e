using CatLib;
using CatLib.EventDispatcher;
using SecondLife.Game.LifeDialog;
using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// 对话事件面板
    /// The layer over the main screen where the pictures of the life's event dialogs show, and what the dialogs and
    /// events shown over the panels need to know of the screen: whether the main screen alone is open, and a way to
    /// take away the dialog up.
    /// </summary>
    public class DialogEventPanel : MonoBehaviour
    {
        /// <summary>True while the main screen is the panel in front (the entrance keeps it).</summary>
        public static bool IsInMainPanel { get; set; }

        /// <summary>Closes the dialog up, if any, without choosing an option.</summary>
        public static void DestroyCurDialogOrEventPrefab()
        {
            App.Make<IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent, null);
        }

        /// <summary>Makes the layer ready for a main screen: shown and with no picture left from before.</summary>
        public void InitUI()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            gameObject.SetActive(true);
        }
    }
}
