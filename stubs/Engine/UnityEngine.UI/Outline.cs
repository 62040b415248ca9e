// Stand-in for UnityEngine.UI.Outline: an outline effect of a graphic, a Shadow drawn on four sides (stored only).
namespace UnityEngine.UI
{
    public class Outline : Shadow
    {
    }
}
