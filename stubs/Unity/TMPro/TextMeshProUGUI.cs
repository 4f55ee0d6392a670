// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI: text on a canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
