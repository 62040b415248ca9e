// Stand-in for UnityEngine.Shader: an empty named shader; Find gives the same shader for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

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
    }
}
