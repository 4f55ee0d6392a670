// Stand-in for Unity's UnityEngine.MonoBehaviour: Awake, Start, Update, OnGUI, OnEnable, OnDisable and OnDestroy are
// called by name, as Unity does, and coroutines are stepped once a frame by the host loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}
