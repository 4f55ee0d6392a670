// Stand-in for Unity's UnityEngine.Rect.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float mX;
        private float mY;
        private float mWidth;
        private float mHeight;

        public Rect(float x, float y, float width, float height)
        {
            mX = x;
            mY = y;
            mWidth = width;
            mHeight = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            mX = position.x;
            mY = position.y;
            mWidth = size.x;
            mHeight = size.y;
        }

        public static Rect zero
        {
            get { return new Rect(0f, 0f, 0f, 0f); }
        }

        public float x
        {
            get { return mX; }
            set { mX = value; }
        }

        public float y
        {
            get { return mY; }
            set { mY = value; }
        }

        public float width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public float height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public Vector2 position
        {
            get { return new Vector2(mX, mY); }
            set
            {
                mX = value.x;
                mY = value.y;
            }
        }

        public Vector2 size
        {
            get { return new Vector2(mWidth, mHeight); }
            set
            {
                mWidth = value.x;
                mHeight = value.y;
            }
        }

        public Vector2 center
        {
            get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); }
            set
            {
                mX = value.x - mWidth / 2f;
                mY = value.y - mHeight / 2f;
            }
        }

        public float xMin
        {
            get { return mX; }
            set
            {
                float oldMax = xMax;
                mX = value;
                mWidth = oldMax - mX;
            }
        }

        public float yMin
        {
            get { return mY; }
            set
            {
                float oldMax = yMax;
                mY = value;
                mHeight = oldMax - mY;
            }
        }

        public float xMax
        {
            get { return mWidth + mX; }
            set { mWidth = value - mX; }
        }

        public float yMax
        {
            get { return mHeight + mY; }
            set { mHeight = value - mY; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.mX == rhs.mX && lhs.mY == rhs.mY && lhs.mWidth == rhs.mWidth && lhs.mHeight == rhs.mHeight;
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Rect other)
        {
            return this == other;
        }

        public override bool Equals(object other)
        {
            return other is Rect r && Equals(r);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(mX, mY, mWidth, mHeight);
        }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight);
        }
    }
}
