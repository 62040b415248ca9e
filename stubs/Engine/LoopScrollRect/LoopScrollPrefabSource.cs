// Stand-in for UnityEngine.UI.LoopScrollPrefabSource (LoopScrollRect): makes the cells of a loop scroll rect from the prefab named prefabName.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public class LoopScrollPrefabSource
    {
        public string prefabName;

        /// <summary>
        /// Stand-in hook: when set, makes the cell for a scroll rect (return null to fall back to the
        /// prefab). The program sets it where a cell needs the scripts its real prefab carries.
        /// </summary>
        public static Func<LoopScrollRect, GameObject> CellFactory;

        [NonSerialized] internal LoopScrollRect owner;

        /// <summary>
        /// A new cell: from CellFactory, else an instance of the prefab prefabName loaded with
        /// Resources.Load (a placeholder here); a scroll rect without a prefab name uses its own name + "Cell".
        /// </summary>
        public virtual GameObject GetObject()
        {
            GameObject cell = CellFactory?.Invoke(owner);
            if (cell != null)
                return cell;
            string name = !string.IsNullOrEmpty(prefabName) ? prefabName : (owner != null ? owner.name : "Loop") + "Cell";
            GameObject prefab = Resources.Load<GameObject>(name);
            return prefab != null ? Object.Instantiate(prefab) : new GameObject(name, typeof(RectTransform));
        }

        public virtual void ReturnObject(Transform go)
        {
            go.gameObject.SetActive(false);
            go.SetParent(null, false);
            Object.Destroy(go.gameObject);
        }
    }
}
