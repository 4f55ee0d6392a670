// Stand-in for Unity's UnityEngine.UI.ScrollRect: keeps the scroll position (0..1 on each axis); nothing scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        private Vector2 mNormalizedPosition = Vector2.up;

        public Vector2 normalizedPosition
        {
            get { return mNormalizedPosition; }
            set { mNormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return mNormalizedPosition.y; }
            set { mNormalizedPosition = new Vector2(mNormalizedPosition.x, Mathf.Clamp01(value)); }
        }
    }
}
