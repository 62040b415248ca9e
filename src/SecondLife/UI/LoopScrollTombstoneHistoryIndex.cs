using DG.Tweening;
using SecondLife.Game.LifeDeathReview;
using TMPro;
using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// 墓碑人生记录格子
    /// A cell of the tombstone's life record: the age and the line of the record at its index
    /// (LifeTombInfo.StaticHistoryRecord); its sticker, when it has one, shakes after a drag.
    /// </summary>
    public class LoopScrollTombstoneHistoryIndex : MonoBehaviour
    {
        private const float ShakeTime = 0.5f;

        /// <summary>Fills the cell with the record at the index (sent by the loop scroll rect).</summary>
        public void ScrollCellIndex(int idx)
        {
            var record = LifeTombInfo.StaticHistoryRecord[idx];
            transform.Find("Age").GetComponent<TextMeshProUGUI>().text = record.Key.ToString();
            transform.Find("Content").GetComponent<TextMeshProUGUI>().text = record.Value;
        }

        /// <summary>Shakes the cell's sticker, if it shows one.</summary>
        public void ShakeSticker()
        {
            var sticker = transform.Find("Sticker");
            if (sticker != null && sticker.gameObject.activeInHierarchy)
            {
                sticker.DOShakeScale(ShakeTime);
            }
        }
    }
}
