// Stand-in for XCharts.BaseChart (and BaseGraph): a chart component that keeps its series and data; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace XCharts
{
    public class BaseChart : MaskableGraphic
    {
        [SerializeField] protected Series m_Series = new Series();

        public Series series => m_Series;

        /// <summary>Adds a serie; its fade-in starts now (see SerieAnimation).</summary>
        public virtual Serie AddSerie(SerieType type, string serieName = null, bool show = true, bool addToHead = false)
        {
            Serie serie = m_Series.AddSerie(type, serieName, show, addToHead);
            serie.animation.FadeIn(this, serie);
            return serie;
        }

        /// <summary>Adds a point to the serie at serieIndex; null when there is no such serie.</summary>
        public virtual SerieData AddData(int serieIndex, double data, string dataName = null)
        {
            return m_Series.GetSerie(serieIndex)?.AddYData(data, dataName);
        }

        public virtual SerieData AddData(string serieName, double data, string dataName = null)
        {
            return m_Series.GetSerie(serieName)?.AddYData(data, dataName);
        }

        /// <summary>Removes all series and their data.</summary>
        public virtual void RemoveData()
        {
            m_Series.RemoveAll();
        }

        // Nothing is drawn, so there is nothing to redraw.
        public void RefreshChart()
        {
        }
    }
}
