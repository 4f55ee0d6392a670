// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem mEventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            mEventSystem = eventSystem;
        }
    }
}
