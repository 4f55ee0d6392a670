// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestAsyncOperation: done when its request is.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest mRequest;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            mRequest = request;
        }

        public override bool isDone
        {
            get { return mRequest.isDone; }
        }
    }
}
