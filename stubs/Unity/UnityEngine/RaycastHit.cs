// Stand-in for Unity's UnityEngine.RaycastHit.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's, this hit carries no point or normal.
    /// </summary>
    public struct RaycastHit
    {
        private Collider mCollider;
        private float mDistance;

        internal RaycastHit(Collider collider, float distance)
        {
            mCollider = collider;
            mDistance = distance;
        }

        public Collider collider
        {
            get { return mCollider; }
        }

        public Transform transform
        {
            get { return mCollider == null ? null : mCollider.transform; }
        }

        public float distance
        {
            get { return mDistance; }
        }
    }
}
