// Stand-in for UnityEngine.UI.LoopScrollRect: a scroll rect that makes one cell per index (0 .. totalCount-1) under its content and has each filled by its data source; all cells exist, nothing is recycled while scrolling.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : UIBehaviour, IEndDragHandler
    {
        public LoopScrollPrefabSource prefabSource = new LoopScrollPrefabSource();
        public int totalCount;
        [NonSerialized] public LoopScrollDataSource dataSource = LoopScrollSendIndexSource.Instance;
        public RectTransform content;
        public RectTransform viewport;

        /// <summary>The game's addition to the library: called when a drag of the list ends.</summary>
        public Action EndDrag;

        // Cells under content, for indices 0 .. itemTypeEnd-1.
        protected int itemTypeEnd;
        // Set by RefillCells: from then on the cells follow totalCount, as the real list fills its view.
        private bool m_Filled;

        protected override void Awake()
        {
            base.Awake();
            // The usual layout of the prefab: the cells go under Viewport/Content (a placeholder prefab has it too).
            if (content == null)
            {
                Transform t = transform.Find("Viewport/Content");
                if (t != null)
                    content = t as RectTransform ?? t.GetComponent<RectTransform>();
            }
            if (viewport == null && content != null)
                viewport = content.parent as RectTransform;
        }

        /// <summary>Rebuilds every cell, 0 .. totalCount-1; offset is the index to show first.</summary>
        public void RefillCells(int offset = 0)
        {
            Refill();
        }

        /// <summary>Scrolls to the cell at index; the cells first follow a changed totalCount (a list never filled fills, as the real one fills its view).</summary>
        public void SrollToCell(int index, float speed)
        {
            if (totalCount >= 0 && (index < 0 || index >= totalCount))
            {
                Debug.LogWarningFormat("invalid index {0}", index);
                return;
            }
            if (m_Filled)
                SyncCells();
            else
                Refill();
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            EndDrag?.Invoke();
        }

        protected virtual void LateUpdate()
        {
            if (m_Filled)
                SyncCells();
        }

        private void Refill()
        {
            if (content == null)
                return;
            prefabSource.owner = this;
            for (int i = content.childCount - 1; i >= 0; i--)
                ReturnCell(content.GetChild(i));
            itemTypeEnd = 0;
            m_Filled = true;
            SyncCells();
        }

        // Adds cells at the end for new indices and returns those past totalCount.
        private void SyncCells()
        {
            if (content == null)
                return;
            int count = Math.Max(0, totalCount);
            while (itemTypeEnd > count && content.childCount > 0)
            {
                ReturnCell(content.GetChild(content.childCount - 1));
                itemTypeEnd--;
            }
            itemTypeEnd = Math.Min(itemTypeEnd, count);
            prefabSource.owner = this;
            while (itemTypeEnd < count)
            {
                GameObject cell = prefabSource.GetObject();
                cell.transform.SetParent(content, false);
                cell.transform.SetAsLastSibling();
                cell.SetActive(true);
                dataSource.ProvideData(cell.transform, itemTypeEnd);
                itemTypeEnd++;
            }
        }

        private void ReturnCell(Transform cell)
        {
            prefabSource.ReturnObject(cell);
        }
    }
}
