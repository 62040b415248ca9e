using UnityEngine;

namespace SecondLife.UI
{
    /// <summary>
    /// 背景切换
    /// The main screen's backgrounds (the node MainBgs of the 3D background); MonoBridge.ChangeBg holds it for those
    /// who switch them.
    /// </summary>
    public class ChangeBg : MonoBehaviour
    {
    }
}
