// Stand-in for XCharts.SerieSymbol: the settings of a serie's point markers (stored values).
using System;

namespace XCharts
{
    [Serializable]
    public class SerieSymbol
    {
        public bool show = true;
        public SerieSymbolType type = SerieSymbolType.EmptyCircle;
        public float size = 6f;

        internal SerieSymbol Clone() => (SerieSymbol)MemberwiseClone();
    }
}
