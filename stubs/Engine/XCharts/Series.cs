// Stand-in for XCharts.Series: the list of a chart's series; Object.Instantiate gives a copied chart its own copy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    [Serializable]
    public class Series : ICloneOnInstantiate
    {
        [SerializeField] private List<Serie> m_Series = new List<Serie>();

        public List<Serie> list => m_Series;
        public int Count => m_Series.Count;

        public Serie GetSerie(int index) => index >= 0 && index < m_Series.Count ? m_Series[index] : null;

        public Serie GetSerie(string name) => m_Series.Find(s => s.name == name);

        public Serie AddSerie(SerieType type, string serieName, bool show = true, bool addToHead = false)
        {
            var serie = new Serie { type = type, name = serieName, show = show };
            if (addToHead)
                m_Series.Insert(0, serie);
            else
                m_Series.Add(serie);
            for (int i = 0; i < m_Series.Count; i++)
                m_Series[i].index = i;
            return serie;
        }

        public void RemoveAll()
        {
            m_Series.Clear();
        }

        public object CloneForInstantiate()
        {
            var copy = new Series();
            foreach (Serie serie in m_Series)
                copy.m_Series.Add(serie.Clone());
            return copy;
        }
    }
}
