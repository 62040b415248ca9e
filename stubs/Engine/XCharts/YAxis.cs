// Stand-in for XCharts.YAxis: the vertical axis of a coordinate chart, a value axis by default.
using System;

namespace XCharts
{
    [Serializable]
    public class YAxis : Axis
    {
        public YAxis()
        {
            type = AxisType.Value;
        }
    }
}
