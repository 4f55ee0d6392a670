// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: current is the enabled one; RaycastAll finds the UI
// graphics under a screen point (a graphic under a root canvas covers its RectTransform's rect at its position, in
// pixels, as in a screen-space overlay canvas); points off the screen hit nothing.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected void OnEnable()
        {
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 point = eventData.position;
            if (point.x < 0f || point.y < 0f || point.x > Screen.width || point.y > Screen.height)
            {
                return;
            }
            List<GameObject> hits = new List<GameObject>();
            foreach (GameObject root in SceneObjects.All)
            {
                if (ReferenceEquals(root.transform.parent, null) && root.activeInHierarchy && root.GetComponent<Canvas>() != null)
                {
                    CollectHits(root.transform, point, hits);
                }
            }
            for (int i = hits.Count - 1; i >= 0; i--)
            {
                // Only gameObject is set on each result in this stub, unlike Unity, which also
                // fills fields such as module, distance and screen position. Graphics here are hit
                // whatever their raycastTarget, which Unity honours.
                raycastResults.Add(new RaycastResult { gameObject = hits[i] });
            }
        }

        private static void CollectHits(Transform transform, Vector2 point, List<GameObject> hits)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            Graphic graphic = transform.GetComponent<Graphic>();
            if (graphic != null && graphic.enabled && transform is RectTransform rectTransform && Covers(rectTransform, point))
            {
                hits.Add(transform.gameObject);
            }
            foreach (Transform child in transform.Children)
            {
                CollectHits(child, point, hits);
            }
        }

        private static bool Covers(RectTransform rectTransform, Vector2 point)
        {
            Rect rect = rectTransform.rect;
            Vector3 scale = rectTransform.LossyScale;
            Vector3 position = rectTransform.position;
            float xMin = position.x + rect.xMin * scale.x;
            float xMax = position.x + rect.xMax * scale.x;
            float yMin = position.y + rect.yMin * scale.y;
            float yMax = position.y + rect.yMax * scale.y;
            return point.x >= xMin && point.x <= xMax && point.y >= yMin && point.y <= yMax;
        }
    }
}
