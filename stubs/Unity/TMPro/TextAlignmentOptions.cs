// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions: the alignments the project uses, with TMP's values.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514,
        MidlineLeft = 4097
    }
}
