// Stand-in for Unity's UnityEngine.Physics: rays against the colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object found in SceneObjects.FindObjectsOfType(typeof(Collider)))
            {
                Collider collider = (Collider)found;
                if (collider.enabled && collider.Raycast(ray, out float distance))
                {
                    hits.Add(new RaycastHit(collider, distance));
                }
            }
            return hits.ToArray();
        }
    }
}
