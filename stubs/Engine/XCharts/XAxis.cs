// Stand-in for XCharts.XAxis: the horizontal axis of a coordinate chart, a category axis by default.
using System;

namespace XCharts
{
    [Serializable]
    public class XAxis : Axis
    {
        public XAxis()
        {
            type = AxisType.Category;
        }
    }
}
