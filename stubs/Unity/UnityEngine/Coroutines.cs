// Stand-in for Unity's coroutine scheduler: a coroutine runs to its first yield at once, then resumes each frame
// after Update: on the next frame for null, when a yielded Coroutine has finished, when an AsyncOperation is done,
// and a yielded IEnumerator runs nested.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> sRunning = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            sRunning.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in sRunning)
            {
                if (ReferenceEquals(coroutine.Owner, owner))
                {
                    coroutine.Finished = true;
                }
            }
            sRunning.RemoveAll(c => c.Finished);
        }

        internal static void Step()
        {
            foreach (Coroutine coroutine in new List<Coroutine>(sRunning))
            {
                if (!coroutine.Finished && IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
            sRunning.RemoveAll(c => c.Finished);
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.Waiting)
            {
                case null:
                    return Time.frameCount >= coroutine.ResumeFrame;
                case Coroutine other:
                    return other.Finished;
                case AsyncOperation operation:
                    return operation.isDone;
                // Any other yielded value, a WaitForSeconds for one, resumes at the next Step with
                // no wait of its own, unlike Unity, which waits until that instruction is
                // satisfied.
                default:
                    return true;
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            while (coroutine.Routines.Count > 0)
            {
                IEnumerator routine = coroutine.Routines.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.Finished = true;
                    return;
                }
                if (!more)
                {
                    coroutine.Routines.Pop();
                    continue;
                }
                object yielded = routine.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.Routines.Push(nested);
                    continue;
                }
                coroutine.Waiting = yielded;
                coroutine.ResumeFrame = Time.frameCount + 1;
                return;
            }
            coroutine.Finished = true;
        }
    }
}
