// Stand-in for UnityEngine.Material: a named asset whose shader properties (floats, ints, colors, textures) are stored and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>Stand-in: an empty material, for the asset loaders that make materials by name.</summary>
        public Material()
        {
        }

        // The shader is not kept: nothing is drawn.
        public Material(Shader shader)
        {
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.ints) ints[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInt(string name, int value) => ints[name] = value;
        public int GetInt(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color v) ? v : Color.white;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture v) ? v : null;
    }
}
