// Stand-in for UnityEngine.Input: no input device here; only the multi-touch switch is kept.
namespace UnityEngine
{
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
    }
}
