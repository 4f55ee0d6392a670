// Stand-in for TextMesh Pro's TMPro.TMP_Text: holds the text it would show. With no font to measure, a line is a
// line of the text and its height is 1.2 times TMP's default font size (36).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private const float kFontSize = 36f;

        private readonly TMP_TextInfo mTextInfo = new TMP_TextInfo();
        private string mText = "";

        public virtual string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        /// <summary>
        /// Lines come only from '\n' here; TMP also counts wrapped lines.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                mTextInfo.lineCount = mText.Length == 0 ? 0 : mText.Split('\n').Length;
                return mTextInfo;
            }
        }

        public float preferredHeight
        {
            get { return textInfo.lineCount * kFontSize * 1.2f; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
