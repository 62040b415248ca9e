// Stand-in for UnityEngine.Handheld: Vibrate only counts the requests.
namespace UnityEngine
{
    public static class Handheld
    {
        /// <summary>Stand-in helper: how many times Vibrate was called.</summary>
        public static int VibrateCount { get; set; }

        public static void Vibrate() => VibrateCount++;
    }
}
