// Stand-in for DG.Tweening.TweenExtensions: control and query of a running tween (Kill, Complete, Pause, IsActive ...).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Sends the tween to its end (OnComplete runs); withCallbacks also runs a sequence's inner callbacks.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null)
                t.DoComplete(withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
                t.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.DoPause();
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.DoPlay();
            return t;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}
