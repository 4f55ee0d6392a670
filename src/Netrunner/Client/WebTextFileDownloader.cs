using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Netrunner.Client
{
    /// <summary>
    /// Reads a text file through a web request, for platforms whose streaming assets are not plain files.
    /// </summary>
    public class WebTextFileDownloader
    {
        private readonly string mPath;

        /// <summary>
        /// Text stays empty when the request fails, so an empty result can also mean a failed read;
        /// the failure shows only in the log.
        /// </summary>
        public string Text { get; private set; } = "";

        public WebTextFileDownloader(string path)
        {
            mPath = path;
        }

        /// <summary>
        /// This must be run as a Unity coroutine. It yields one frame at a time until the request
        /// is done.
        /// </summary>
        public IEnumerator Coroutine_Wait()
        {
            var request = UnityWebRequest.Get(mPath);
            request.SendWebRequest();
            while (!request.isDone)
            {
                yield return null;
            }

            if (request.result == UnityWebRequest.Result.Success)
            {
                Text = request.downloadHandler.text;
            }
            else
            {
                Debug.LogError($"Could not read {mPath}: {request.error}");
            }
        }
    }
}
