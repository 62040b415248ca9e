using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Game.LifeAudio;
using UnityEngine;

namespace SecondLife.Game.LifeDream
{
    /// <summary>
    /// 梦境
    /// A dream land: its ID, name, tag (which names its effects: Nature, Desert, FutureCity, Clouds), its music, the
    /// colours of its labels and its items.
    /// </summary>
    public class StrangeDreamland
    {
        public string GUID;

        public string Name;

        public string Tag;

        public EnumDreamAudio MusicAudioType;

        /// <summary>The colours of the labels, as #RRGGBB.</summary>
        public string ElementLableHtml;

        public string ResultLableHtml;

        public List<StrangeDreamLots> DreamLots = new List<StrangeDreamLots>();

        /// <summary>The land's picture on its button; none in this build's data (the button keeps its own).</summary>
        [JsonIgnore]
        public Texture Background;

        [JsonIgnore]
        public Color ElementLableColor => ParseColor(ElementLableHtml);

        [JsonIgnore]
        public Color ResultLableColor => ParseColor(ResultLableHtml);

        private static Color ParseColor(string html)
        {
            return ColorUtility.TryParseHtmlString(html, out var color) ? color : Color.white;
        }
    }
}
