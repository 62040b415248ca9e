// Stand-in for Unity.Mathematics.math: the scalar math functions src calls (abs, floor, min, max, pow).
using System;

#pragma warning disable CS8981 // the real type is named in lower case
namespace Unity.Mathematics
{
    public static class math
    {
        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue here (and long.MinValue below),
        /// unlike Unity.Mathematics, which returns the value unchanged.
        /// </summary>
        public static int abs(int x) => Math.Abs(x);
        public static long abs(long x) => Math.Abs(x);
        public static float abs(float x) => Math.Abs(x);
        public static double abs(double x) => Math.Abs(x);

        public static float floor(float x) => (float)Math.Floor(x);
        public static double floor(double x) => Math.Floor(x);

        public static int min(int x, int y) => x < y ? x : y;
        public static long min(long x, long y) => x < y ? x : y;
        public static float min(float x, float y) => float.IsNaN(y) || x < y ? x : y;
        public static double min(double x, double y) => double.IsNaN(y) || x < y ? x : y;

        public static int max(int x, int y) => x > y ? x : y;
        public static long max(long x, long y) => x > y ? x : y;
        public static float max(float x, float y) => float.IsNaN(y) || x > y ? x : y;
        public static double max(double x, double y) => double.IsNaN(y) || x > y ? x : y;

        public static float pow(float x, float y) => (float)Math.Pow(x, y);
        public static double pow(double x, double y) => Math.Pow(x, y);
    }
}
