// Stand-in for DG.Tweening.Plugins.Core.PathCore.Path: waypoints joined as a line, a Catmull-Rom curve or Bezier segments, walked at even speed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        readonly PathType type;
        readonly Vector3[] wps;
        readonly int subdivisionsXSegment;
        Vector3[] samples;
        float[] lengths;

        public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment, Color? gizmoColor = null)
        {
            // The gizmoColor argument is ignored here. In DOTween, it sets the colour of the
            // path's gizmo in the editor.
            this.type = type;
            wps = waypoints != null ? (Vector3[])waypoints.Clone() : new Vector3[0];
            this.subdivisionsXSegment = Math.Max(1, subdivisionsXSegment);
        }

        /// <summary>A one-point path holding where the tween started.</summary>
        internal Path(Vector3 origin) : this(PathType.Linear, new[] { origin }, 1)
        {
        }

        internal Vector3 Origin => wps.Length > 0 ? wps[0] : Vector3.zero;

        /// <summary>This path with origin put before its waypoints, ready to walk.</summary>
        internal Path WithOrigin(Vector3 origin)
        {
            var points = new Vector3[wps.Length + 1];
            points[0] = origin;
            Array.Copy(wps, 0, points, 1, wps.Length);
            var path = new Path(type, points, subdivisionsXSegment);
            path.Build();
            return path;
        }

        /// <summary>The point at progress t along the path's length (t = 1 gives the last waypoint).</summary>
        internal Vector3 GetPoint(float t)
        {
            if (samples == null)
                Build();
            if (samples.Length == 0)
                return Vector3.zero;
            float total = lengths[lengths.Length - 1];
            if (t >= 1f || total <= 0f)
                return samples[samples.Length - 1];
            if (t <= 0f)
                return samples[0];
            float want = t * total;
            int i = Array.BinarySearch(lengths, want);
            if (i < 0)
                i = ~i;
            if (i <= 0)
                return samples[0];
            float segment = lengths[i] - lengths[i - 1];
            float k = segment > 0 ? (want - lengths[i - 1]) / segment : 0f;
            Vector3 a = samples[i - 1], b = samples[i];
            return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        }

        void Build()
        {
            var points = new List<Vector3>();
            if (wps.Length > 0)
                points.Add(wps[0]);
            switch (type)
            {
                case PathType.CatmullRom:
                    for (int i = 0; i + 1 < wps.Length; i++)
                    {
                        Vector3 p0 = wps[Math.Max(0, i - 1)], p1 = wps[i], p2 = wps[i + 1], p3 = wps[Math.Min(wps.Length - 1, i + 2)];
                        for (int s = 1; s <= subdivisionsXSegment; s++)
                            points.Add(CatmullRom(p0, p1, p2, p3, s / (float)subdivisionsXSegment));
                    }
                    break;
                case PathType.CubicBezier:
                    // After the origin, groups of three: waypoint, control point out of the previous waypoint, control point into this one.
                    for (int i = 1; i + 2 < wps.Length; i += 3)
                    {
                        Vector3 from = points[points.Count - 1], to = wps[i], c1 = wps[i + 1], c2 = wps[i + 2];
                        for (int s = 1; s <= subdivisionsXSegment; s++)
                            points.Add(Bezier(from, c1, c2, to, s / (float)subdivisionsXSegment));
                    }
                    break;
                default:
                    for (int i = 1; i < wps.Length; i++)
                        points.Add(wps[i]);
                    break;
            }
            samples = points.ToArray();
            lengths = new float[samples.Length];
            for (int i = 1; i < samples.Length; i++)
            {
                Vector3 a = samples[i - 1], b = samples[i];
                float dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
                lengths[i] = lengths[i - 1] + (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            }
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            float C(float a, float b, float c, float d) =>
                0.5f * (2f * b + (-a + c) * t + (2f * a - 5f * b + 4f * c - d) * t2 + (-a + 3f * b - 3f * c + d) * t3);
            return new Vector3(C(p0.x, p1.x, p2.x, p3.x), C(p0.y, p1.y, p2.y, p3.y), C(p0.z, p1.z, p2.z, p3.z));
        }

        static Vector3 Bezier(Vector3 p0, Vector3 c1, Vector3 c2, Vector3 p1, float t)
        {
            float u = 1f - t;
            float B(float a, float b, float c, float d) => u * u * u * a + 3f * u * u * t * b + 3f * u * t * t * c + t * t * t * d;
            return new Vector3(B(p0.x, c1.x, c2.x, p1.x), B(p0.y, c1.y, c2.y, p1.y), B(p0.z, c1.z, c2.z, p1.z));
        }
    }
}
