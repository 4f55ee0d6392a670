// Stand-in for Unity's UnityEngine.AsyncOperation: a coroutine that yields one waits until isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone
        {
            get { return true; }
        }
    }
}
