// Stand-in for XCharts.CoordinateChart: a chart with an x and a y axis; it keeps their settings and category labels.
using UnityEngine;

namespace XCharts
{
    public class CoordinateChart : BaseChart
    {
        [SerializeField] protected XAxis m_XAxis0 = new XAxis();
        [SerializeField] protected YAxis m_YAxis0 = new YAxis();

        public YAxis yAxis0 => m_YAxis0;

        public void AddXAxisData(string category, int xAxisIndex = 0)
        {
            if (xAxisIndex == 0)
                m_XAxis0.AddData(category);
        }

        /// <summary>Removes all series and the axes' category data.</summary>
        public override void RemoveData()
        {
            base.RemoveData();
            m_XAxis0.ClearData();
            m_YAxis0.ClearData();
        }
    }
}
