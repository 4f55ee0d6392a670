// Stand-in for Unity's UnityEngine.Ray.
namespace UnityEngine
{
    public struct Ray
    {
        private readonly Vector3 mOrigin;
        private readonly Vector3 mDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            mOrigin = origin;
            mDirection = direction.Normalised;
        }

        public Vector3 origin
        {
            get { return mOrigin; }
        }

        public Vector3 direction
        {
            get { return mDirection; }
        }
    }
}
