// Stand-in for UnityEngine.Resolution: a screen size and refresh rate, as Screen.currentResolution reports.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
}
