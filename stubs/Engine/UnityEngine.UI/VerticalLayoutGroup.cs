// Stand-in for UnityEngine.UI.VerticalLayoutGroup: a column layout (settings stored; children are not moved).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
