namespace Wingjoy.Framework.Runtime.HotFix
{
    /// <summary>
    /// 热更入口基类
    /// The base of the hot-fix entrance that CoreMain makes from the hot-fix assembly: Launcher once at the
    /// start, Update each frame. Deriving from CoreHotFix gives the entrance the UI module by its short name.
    /// </summary>
    public class WingjoyFrameworkHotFixComponent : CoreHotFix
    {
        public virtual void Launcher()
        {
        }

        public virtual void Update()
        {
            UI.Update();
        }
    }
}
