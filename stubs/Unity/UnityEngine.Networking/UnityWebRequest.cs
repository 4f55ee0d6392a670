// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a real HTTP GET through HttpClient, run in the
// background; isDone, result and downloadHandler show its outcome.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient sClient = new HttpClient();

        private readonly string mUrl;
        private readonly DownloadHandler mDownloadHandler = new DownloadHandler();
        private Task mTask;
        private volatile bool mIsDone;
        private Result mResult = Result.InProgress;
        private string mError;

        private UnityWebRequest(string url)
        {
            mUrl = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public bool isDone
        {
            get { return mIsDone; }
        }

        public Result result
        {
            get { return mIsDone ? mResult : Result.InProgress; }
        }

        public string error
        {
            get { return mIsDone ? mError : null; }
        }

        public DownloadHandler downloadHandler
        {
            get { return mDownloadHandler; }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second SendWebRequest returns a new operation over the same fetch in this stub,
            // unlike Unity, which throws InvalidOperationException when a request is sent again.
            if (mTask == null)
            {
                mTask = Task.Run(Fetch);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Fetch()
        {
            try
            {
                using (HttpResponseMessage response = await sClient.GetAsync(mUrl).ConfigureAwait(false))
                {
                    mDownloadHandler.Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        mResult = Result.Success;
                    }
                    else
                    {
                        mResult = Result.ProtocolError;
                        mError = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                mResult = Result.ConnectionError;
                mError = e.Message;
            }
            finally
            {
                mIsDone = true;
            }
        }
    }
}
