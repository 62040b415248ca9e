// Stand-in for XCharts.Axis: an axis of a coordinate chart, its range settings and its category labels.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    [Serializable]
    public class Axis : ICloneOnInstantiate
    {
        public enum AxisType
        {
            Value,
            Category,
            Log,
            Time
        }

        public enum AxisMinMaxType
        {
            Default,
            MinMax,
            Custom
        }

        public bool show = true;
        public AxisType type;
        public AxisMinMaxType minMaxType = AxisMinMaxType.Default;
        public double min;
        public double max;
        public List<string> data = new List<string>();

        public void AddData(string category)
        {
            data.Add(category);
        }

        public void ClearData()
        {
            data.Clear();
        }

        public object CloneForInstantiate()
        {
            var copy = (Axis)MemberwiseClone();
            copy.data = new List<string>(data);
            return copy;
        }
    }
}
