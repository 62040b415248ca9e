using DG.Tweening;
using SecondLife.Data;
using SecondLife.Game.LifeStickers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;

namespace SecondLife.UI
{
    /// <summary>
    /// 历史记录格
    /// A cell of the main screen's history list (the loop scroll rect HistoryRecord): shows the line of
    /// Life.CurrentLife.HistorysInfo at its index, the age it was filed under and its sticker.
    /// </summary>
    public class LoopScrollHistoryIndex : MonoBehaviour
    {
        private const string ListName = "HistoryRecord";

        private const string CellName = "HistoryRecordCell";

        /// <summary>Makes the cells of the history list with this script (LoopScrollPrefabSource.CellFactory); null for other lists.</summary>
        public static GameObject MakeCell(LoopScrollRect rect)
        {
            if (rect.name != ListName)
            {
                return null;
            }
            var cell = Object.Instantiate(Resources.Load<GameObject>(CellName));
            cell.AddComponent<LoopScrollHistoryIndex>();
            return cell;
        }

        /// <summary>Shows the line at idx (sent by the list's data source).</summary>
        private void ScrollCellIndex(int idx)
        {
            var record = Life.CurrentLife.HistorysInfo[idx];
            transform.Find("Age").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[History.AgeFormat]"), record.Age);
            transform.Find("Content").GetComponent<TextMeshProUGUI>().text = record.Content;
            transform.Find("Sticker").gameObject.SetActive(record.StickersUse != EnumStickersUse.None);
        }

        /// <summary>Shakes the cell's sticker, when it has one (the list was dragged).</summary>
        public void ShakeSticker()
        {
            var sticker = transform.Find("Sticker");
            if (sticker.gameObject.activeSelf)
            {
                sticker.DOShakeScale(0.5f, 0.2f);
            }
        }
    }
}
