// Stand-in for TextMesh Pro's TMPro.TMP_TextInfo: the layout facts the project reads.
namespace TMPro
{
    public class TMP_TextInfo
    {
        public int lineCount;
    }
}
