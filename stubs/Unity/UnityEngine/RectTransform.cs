// Stand-in for Unity's UnityEngine.RectTransform: a UI rectangle sized from its anchors, its parent's rect and sizeDelta.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>
        /// anchorMin has no setter here, so it stays at the centre (0.5, 0.5); Unity lets it be
        /// set.
        /// </summary>
        private Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 mSizeDelta = new Vector2(100f, 100f);
        private Vector2 mPivot = new Vector2(0.5f, 0.5f);

        private RectTransform()
        {
        }

        public Vector2 anchorMax
        {
            get { return mAnchorMax; }
            set { mAnchorMax = value; }
        }

        public Vector2 sizeDelta
        {
            get { return IsRootCanvas() ? new Vector2(Screen.width, Screen.height) : mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Rect rect
        {
            get
            {
                if (IsRootCanvas())
                {
                    return new Rect(-mPivot.x * Screen.width, -mPivot.y * Screen.height, Screen.width, Screen.height);
                }
                Vector2 parentSize = ParentSize();
                float width = mSizeDelta.x + (mAnchorMax.x - mAnchorMin.x) * parentSize.x;
                float height = mSizeDelta.y + (mAnchorMax.y - mAnchorMin.y) * parentSize.y;
                return new Rect(-mPivot.x * width, -mPivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                mSizeDelta.x = size - (mAnchorMax.x - mAnchorMin.x) * parentSize.x;
            }
            else
            {
                mSizeDelta.y = size - (mAnchorMax.y - mAnchorMin.y) * parentSize.y;
            }
        }

        private bool IsRootCanvas()
        {
            return !(parent is RectTransform) && !ReferenceEquals(gameObject.GetComponent<Canvas>(), null);
        }

        private Vector2 ParentSize()
        {
            if (parent is RectTransform rectParent)
            {
                return rectParent.rect.size;
            }
            return Vector2.zero;
        }
    }
}
