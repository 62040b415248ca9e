// Stand-in for UnityEngine.UI.Dropdown: src only names the type (a `using static` of it), so it holds nothing.
namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
    }
}
