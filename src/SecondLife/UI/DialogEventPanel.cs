using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// 事件弹窗层
    /// The layer over the main screen where the pictures of the life's event dialogs show. IsInMainPanel tells
    /// whether the player is on the main screen (only the top bar and the main panel open).
    /// </summary>
    public class DialogEventPanel : MonoBehaviour
    {
        public static bool IsInMainPanel;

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
