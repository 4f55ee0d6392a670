// Stand-in for Unity's UnityEngine.Events.UnityEventBase: the listeners added at run time, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> mListeners = new List<Delegate>();

        internal void Add(Delegate listener)
        {
            if (listener != null)
            {
                mListeners.Add(listener);
            }
        }

        internal List<Delegate> Snapshot()
        {
            return new List<Delegate>(mListeners);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }
    }
}
