// Stand-in for Unity's UnityEngine.Collider: what Physics.RaycastAll can hit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }
}
