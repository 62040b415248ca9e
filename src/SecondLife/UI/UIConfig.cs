using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// 界面配置
    /// Where code outside the UI framework puts a panel of its own (the exam papers): under UIRoot, beside the forms.
    /// </summary>
    public class UIConfig
    {
        public Transform Root => (GameObject.Find("UIRoot") ?? new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas))).transform;
    }
}
