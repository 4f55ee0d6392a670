// Stand-in for Unity's UnityEngine.TextAsset: the text of a file under Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string mText;

        public TextAsset(string text)
        {
            mText = text;
        }

        public string text
        {
            get { return mText; }
        }

        public override string ToString()
        {
            return mText;
        }
    }
}
