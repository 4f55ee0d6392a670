// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>
        /// This starts at 0 here, whereas Unity's constructor sets -1.
        /// </summary>
        public int pointerId { get; set; }

        public Vector2 position { get; set; }
    }
}
