// Stand-in for XCharts.LineStyle: the settings of a serie's line (stored values).
using System;
using UnityEngine;

namespace XCharts
{
    [Serializable]
    public class LineStyle
    {
        public bool show = true;
        public Color color;
        public float width = 2f;

        internal LineStyle Clone() => (LineStyle)MemberwiseClone();
    }
}
