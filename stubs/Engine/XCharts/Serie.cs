// Stand-in for XCharts.Serie: one series of a chart, its style settings and its data points.
using System;
using System.Collections.Generic;

namespace XCharts
{
    [Serializable]
    public class Serie
    {
        public int index;
        public SerieType type;
        public string name;
        public bool show = true;
        public LineStyle lineStyle = new LineStyle();
        public SerieSymbol symbol = new SerieSymbol();
        public SerieLabel label = new SerieLabel();
        public SerieAnimation animation = new SerieAnimation();
        public List<SerieData> data = new List<SerieData>();

        public SerieData AddYData(double value, string dataName = null)
        {
            var serieData = new SerieData { index = data.Count, name = dataName };
            serieData.data.Add(data.Count);
            serieData.data.Add(value);
            data.Add(serieData);
            return serieData;
        }

        internal Serie Clone()
        {
            var copy = (Serie)MemberwiseClone();
            copy.lineStyle = lineStyle.Clone();
            copy.symbol = symbol.Clone();
            copy.label = label.Clone();
            copy.animation = animation.Clone();
            copy.data = data.ConvertAll(d => d.Clone());
            return copy;
        }
    }
}
