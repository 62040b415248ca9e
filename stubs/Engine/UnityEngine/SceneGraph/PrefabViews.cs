// Stand-in engine internal: the prefabs' views in their plainest form (Data/PrefabViews.json beside the program) — what a placeholder node's component holds in the prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabViews
    {
        // Prefab name -> node path in the prefab -> the dropdown's option texts.
        static Dictionary<string, Dictionary<string, List<string>>> s_Dropdowns;

        /// <summary>
        /// The option texts of the dropdown at this placeholder node, by its prefab (the name of its topmost placeholder
        /// ancestor, without "(Clone)") and its path there; null when the view gives none.
        /// </summary>
        internal static List<string> DropdownOptions(Transform node)
        {
            if (s_Dropdowns == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Data", "PrefabViews.json");
                s_Dropdowns = File.Exists(file)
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
            return s_Dropdowns.TryGetValue(prefab, out var nodes) && nodes.TryGetValue(path, out var options) ? options : null;
        }
    }
}
