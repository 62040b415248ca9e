// Stand-in for XCharts.SerieLabel: the settings of a serie's point labels (stored values; labels are not drawn here).
using System;
using UnityEngine;

namespace XCharts
{
    [Serializable]
    public class SerieLabel
    {
        public enum Position
        {
            Default,
            Outside,
            Inside,
            Center,
            Top,
            Bottom,
            Start,
            Middle,
            End
        }

        public bool show;
        public Position position = Position.Default;
        public bool autoOffset;
        public Vector3 offset;
        public string formatter;
        public DelegateSerieLabelFormatter formatterFunction;

        internal SerieLabel Clone() => (SerieLabel)MemberwiseClone();
    }
}
