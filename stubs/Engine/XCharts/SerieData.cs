// Stand-in for XCharts.SerieData: one data point of a serie, its values and name.
using System;
using System.Collections.Generic;

namespace XCharts
{
    [Serializable]
    public class SerieData
    {
        public int index;
        public string name;
        public List<double> data = new List<double>();

        internal SerieData Clone() => new SerieData { index = index, name = name, data = new List<double>(data) };
    }
}
