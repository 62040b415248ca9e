// Stand-in for XCharts.SerieSymbolType: the marker drawn at a serie's data points (a stored value).
namespace XCharts
{
    public enum SerieSymbolType
    {
        EmptyCircle,
        Circle,
        Rect,
        Triangle,
        Diamond,
        None,
        Arrow,
        EmptyRect,
        EmptyTriangle,
        EmptyDiamond,
        Custom
    }
}
