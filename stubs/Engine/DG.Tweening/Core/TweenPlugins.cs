// Stand-in for DOTween's built-in plugins: blending of floats, integers, vectors, colours, rotations, paths and shakes.
using System;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenPlugins
    {
        public static readonly TweenPlugin<float, float> FloatPlugin = new TweenPlugin<float, float>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : t <= 0f ? s : s + (e - s) * t,
            Add = (a, b) => a + b,
            Subtract = (a, b) => a - b,
            Scale = (a, k) => a * k,
        };

        public static readonly TweenPlugin<int, int> IntPlugin = new TweenPlugin<int, int>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : (int)Math.Round(s + (e - (double)s) * t),
            Add = (a, b) => a + b,
            Subtract = (a, b) => a - b,
            Scale = (a, k) => a * k,
        };

        public static readonly TweenPlugin<long, long> LongPlugin = new TweenPlugin<long, long>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : (long)Math.Round(s + (e - (double)s) * t),
            Add = (a, b) => a + b,
            Subtract = (a, b) => a - b,
            Scale = (a, k) => a * k,
        };

        public static readonly TweenPlugin<Vector2, Vector2> Vector2Plugin = new TweenPlugin<Vector2, Vector2>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : t <= 0f ? s : new Vector2(L(s.x, e.x, t), L(s.y, e.y, t)),
            Add = (a, b) => new Vector2(a.x + b.x, a.y + b.y),
            Subtract = (a, b) => new Vector2(a.x - b.x, a.y - b.y),
            Scale = (a, k) => new Vector2(a.x * k, a.y * k),
        };

        public static readonly TweenPlugin<Vector3, Vector3> Vector3Plugin = new TweenPlugin<Vector3, Vector3>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : t <= 0f ? s : Lerp(s, e, t),
            Add = Add3,
            Subtract = (a, b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z),
            Scale = (a, k) => new Vector3(a.x * k, a.y * k, a.z * k),
        };

        public static readonly TweenPlugin<Color, Color> ColorPlugin = new TweenPlugin<Color, Color>
        {
            Capture = v => v,
            Evaluate = (s, e, t) => t >= 1f ? e : t <= 0f ? s : new Color(L(s.r, e.r, t), L(s.g, e.g, t), L(s.b, e.b, t), L(s.a, e.a, t)),
            Add = (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a),
            Subtract = (a, b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a),
            Scale = (a, k) => new Color(a.r * k, a.g * k, a.b * k, a.a * k),
        };

        public static readonly TweenPlugin<Vector3, Path> PathPlugin = new TweenPlugin<Vector3, Path>
        {
            // The path starts from where the target is when the tween starts.
            Capture = v => new Path(v),
            Prepare = (s, e) => e.WithOrigin(s.Origin),
            Evaluate = (s, e, t) => e.GetPoint(t),
        };

        /// <summary>Euler-angle rotation; Fast turns each axis the short way, the AxisAdd modes add the angles.</summary>
        public static TweenPlugin<Quaternion, Vector3> Rotation(RotateMode mode)
        {
            return new TweenPlugin<Quaternion, Vector3>
            {
                Capture = q => q.eulerAngles,
                Prepare = (s, e) =>
                {
                    switch (mode)
                    {
                        case RotateMode.Fast:
                            return new Vector3(s.x + DeltaAngle(s.x, e.x), s.y + DeltaAngle(s.y, e.y), s.z + DeltaAngle(s.z, e.z));
                        case RotateMode.FastBeyond360:
                            return e;
                        default:
                            // Both WorldAxisAdd and LocalAxisAdd land here and add the angles as
                            // plain euler values, so the two modes act alike. In DOTween,
                            // WorldAxisAdd turns about world axes and LocalAxisAdd about local
                            // ones.
                            return Add3(s, e);
                    }
                },
                Evaluate = (s, e, t) => Quaternion.Euler(t >= 1f ? e : t <= 0f ? s : Lerp(s, e, t)),
                Add = Add3,
                Subtract = (a, b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z),
                Scale = (a, k) => new Vector3(a.x * k, a.y * k, a.z * k),
            };
        }

        /// <summary>A vector that moves around its start by offset(t) and ends exactly at the start (shakes).</summary>
        public static TweenPlugin<Vector3, Vector3> Around(Func<float, Vector3> offset)
        {
            return new TweenPlugin<Vector3, Vector3>
            {
                Capture = v => v,
                Evaluate = (s, e, t) => t >= 1f || t <= 0f ? s : Add3(s, offset(t)),
            };
        }

        /// <summary>A deterministic shake: oscillates vibrato times, fading out when asked, over strength along dir.</summary>
        public static Func<float, Vector3> Shake(Vector3 strength, int vibrato, bool fadeOut)
        {
            // No randomness is taken, so the same arguments always give the same offsets.
            // DOTween's shakes pick random directions within a randomness angle.
            int n = Math.Max(1, vibrato);
            return t =>
            {
                float amp = fadeOut ? 1f - t : 1f;
                float a = (float)Math.Sin(n * Math.PI * t) * amp;
                float b = (float)Math.Cos(n * Math.PI * t * 1.5) * amp * (float)Math.Sin(Math.PI * t);
                return new Vector3(strength.x * a, strength.y * b, strength.z * a * 0.5f);
            };
        }

        public static Vector3 Lerp(Vector3 s, Vector3 e, float t)
        {
            return new Vector3(L(s.x, e.x, t), L(s.y, e.y, t), L(s.z, e.z, t));
        }

        static Vector3 Add3(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        static float L(float s, float e, float t)
        {
            return s + (e - s) * t;
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
                d -= 360f;
            else if (d < -180f)
                d += 360f;
            return d;
        }
    }
}
