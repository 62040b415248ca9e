// Stand-in for UnityEngine.Shader: an empty named shader; Find gives the same shader for the same name, PropertyToID a stable id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out int id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }
}
