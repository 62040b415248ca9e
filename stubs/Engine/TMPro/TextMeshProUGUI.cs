// Stand-in for TMPro.TextMeshProUGUI: the UI text component of TextMesh Pro, everything it does is in TMP_Text.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
