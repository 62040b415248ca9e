// Stand-in for XCharts.LineChart: a line chart component, a coordinate chart whose series are lines.
namespace XCharts
{
    public class LineChart : CoordinateChart
    {
    }
}
