// Stand-in for DG.Tweening.Core.Easing.EaseManager: evaluates an ease curve at a point in time.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>The eased progress (0 at the start, exactly 1 at the end) for time out of duration.</summary>
        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (customEase != null)
                return customEase(time, duration, overshootOrAmplitude, period);
            float t = duration > 0 ? time / duration : 1f;
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            float s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t))
                        : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f);
                case Ease.InElastic: return 1f - OutElastic(1f - t, period);
                case Ease.OutElastic: return OutElastic(t, period);
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2 * t, period)) : 0.5f * OutElastic(2 * t - 1, period) + 0.5f;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2;
                    if (t < 1)
                        return 0.5f * (t * t * ((s + 1) * t - s));
                    t -= 2;
                    return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2 * t)) : 0.5f * OutBounce(2 * t - 1) + 0.5f;
                // Flash eases: the progress flickers a few times on its way to the end.
                case Ease.Flash: return t + Flicker(t, s);
                case Ease.InFlash: return t * t + Flicker(t, s);
                case Ease.OutFlash: return -t * (t - 2f) + Flicker(t, s);
                case Ease.InOutFlash: return (t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f) + Flicker(t, s);
                default: return -t * (t - 2f); // Unset: DOTween's default ease, OutQuad
            }
        }

        static float Out(float t, int power)
        {
            return 1f - (float)Math.Pow(1 - t, power);
        }

        static float InOut(float t, int power)
        {
            return t < 0.5f ? 0.5f * (float)Math.Pow(2 * t, power) : 1f - 0.5f * (float)Math.Pow(2 - 2 * t, power);
        }

        static float OutElastic(float t, float period)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            // The overshootOrAmplitude argument is not passed to this helper, so the elastic
            // amplitude stays 1. In DOTween, an amplitude above 1 makes the swing bigger.
            float p = period > 0 ? period : 0.3f;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * TwoPi / p)) + 1f;
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        static float Flicker(float t, float flashes)
        {
            // The period argument is ignored by these flash eases, and the flicker is a small sine
            // of at most 0.25·t·(1−t) laid over the base curve. In DOTween, the flash eases also
            // take period as the strength of the flashes.
            int n = Math.Max(1, (int)Math.Round(flashes));
            return 0.25f * (float)Math.Sin(n * TwoPi * t) * t * (1f - t);
        }
    }
}
