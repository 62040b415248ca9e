// Stand-in for XCharts.SerieType: the kind of a serie (a stored value; nothing is drawn).
namespace XCharts
{
    public enum SerieType
    {
        Line,
        Bar,
        Pie,
        Radar,
        Scatter,
        EffectScatter,
        Heatmap,
        Gauge,
        Ring,
        Liquid,
        Candlestick,
        Custom
    }
}
