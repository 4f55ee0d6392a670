// Stand-in for TextMesh Pro's TMPro.TextMeshPro: text in the world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
