using SecondLife.Game.LifeDatabase;
using UnityEngine;
using UnityEngine.UI;
using WingjoyUtility.Runtime;

namespace SecondLife.Game.LifeDialog
{
    /// <summary>
    /// 对话框预制体
    /// The prefabs that panels put into dialogs: the selection list (a scroll view whose toggles form one group), the
    /// person to choose in it (a toggle with head, age and appellation), the input field and the drop-down.
    /// </summary>
    public class DialogPrefabs : Singleton<DialogPrefabs>
    {
        public GameObject Selection => Load("Selection", go => go.GetComponent<ToggleGroup>());

        public Toggle PersonChoice => Load("PersonChoice", go => go.GetComponent<Toggle>()).GetComponent<Toggle>();

        public TMPro.TMP_InputField DialogInputField => Load("DialogInputField", go => go.GetComponent<TMPro.TMP_InputField>()).GetComponent<TMPro.TMP_InputField>();

        /// <summary>The drop-down a dialog offers its choices in.</summary>
        public GameObject TimeChangeDropDown => Load("TimeChangeDropDown", go => go.GetComponent<TMPro.TMP_Dropdown>());

        private static GameObject Load(string name, System.Action<GameObject> prepare)
        {
            var prefab = DatabaseSet.GetAsset<GameObject>(name);
            prepare(prefab);
            return prefab;
        }
    }
}
