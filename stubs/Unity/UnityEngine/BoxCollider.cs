// Stand-in for Unity's UnityEngine.BoxCollider: a box (center, size) in its transform's space.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;

        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 localOrigin = transform.InverseTransformPoint(ray.origin);
            Vector3 localAhead = transform.InverseTransformPoint(ray.origin + ray.direction);
            Vector3 localDirection = localAhead - localOrigin;
            Vector3 min = center - size / 2f;
            Vector3 max = center + size / 2f;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            if (!Slab(localOrigin.x, localDirection.x, min.x, max.x, ref tMin, ref tMax)
                || !Slab(localOrigin.y, localDirection.y, min.y, max.y, ref tMin, ref tMax)
                || !Slab(localOrigin.z, localDirection.z, min.z, max.z, ref tMin, ref tMax))
            {
                return false;
            }
            if (tMax < 0f)
            {
                return false;
            }
            // A ray that starts inside the box hits here at distance 0, while Unity's physics
            // raycasts do not report a collider that contains the ray's origin.
            distance = Math.Max(tMin, 0f);
            return true;
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(direction) < 1e-9f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / direction;
            float t2 = (max - origin) / direction;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
