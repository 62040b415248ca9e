using UnityEngine;

namespace Wingjoy.Framework.Runtime.Splash
{
    /// <summary>
    /// 闪屏
    /// The splash screen the scene shows from the start until the hot-fix entrance has its rules screen up and
    /// hides it.
    /// </summary>
    public class SplashComponent : MonoBehaviour
    {
    }
}
