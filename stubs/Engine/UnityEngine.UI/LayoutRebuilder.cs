// Stand-in for UnityEngine.UI.LayoutRebuilder: layout rebuild requests, which do nothing here (no layout is computed).
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
