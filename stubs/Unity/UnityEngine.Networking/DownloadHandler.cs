// Stand-in for Unity's UnityEngine.Networking.DownloadHandler: the body of a finished request.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal string Text = "";

        public string text
        {
            get { return Text; }
        }
    }
}
