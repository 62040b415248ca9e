// Stand-in for UnityEngine.UI.LoopVerticalScrollRect: the vertical loop scroll rect; its cells go top to bottom under content.
namespace UnityEngine.UI
{
    public class LoopVerticalScrollRect : LoopScrollRect
    {
    }
}
