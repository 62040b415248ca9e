// Stand-in engine internal: the prefabs' views in their plainest form (Data/PrefabViews.json beside the program) — what a placeholder node's component holds in the prefab (a dropdown's options, a label's text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabViews
    {
        // Prefab name -> node path in the prefab -> the texts of its component (a dropdown's options, a label's one text).
        static Dictionary<string, Dictionary<string, List<string>>> s_Views;

        /// <summary>
        /// The texts of the component at this placeholder node, by its prefab (the name of its topmost placeholder
        /// ancestor, without "(Clone)") and its path there; null when the view gives none.
        /// </summary>
        internal static List<string> Texts(Transform node)
        {
            if (s_Views == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Data", "PrefabViews.json");
                s_Views = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, List<string>>>>(File.ReadAllText(file))
                    : new Dictionary<string, Dictionary<string, List<string>>>();
            }
            string path = node.name;
            var top = node;
            while (!ReferenceEquals(top.m_Parent, null) && top.m_Parent.m_GameObject.m_Placeholder)
            {
                top = top.m_Parent;
                path = top.name + "/" + path;
            }
            string prefab = top.name.Replace("(Clone)", "");
            path = path.Substring(Math.Min(path.Length, top.name.Length + 1));
            return s_Views.TryGetValue(prefab, out var nodes) && nodes.TryGetValue(path, out var options) ? options : null;
        }
    }
}
