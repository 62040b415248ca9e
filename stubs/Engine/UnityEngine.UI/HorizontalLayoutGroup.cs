// Stand-in for UnityEngine.UI.HorizontalLayoutGroup: a row layout (settings stored; children are not moved).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
