// Stand-in for XCharts.DelegateSerieLabelFormatter: the function that gives the label text of a data point.
namespace XCharts
{
    public delegate string DelegateSerieLabelFormatter(int dataIndex, double value);
}
