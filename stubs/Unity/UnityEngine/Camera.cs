// Stand-in for Unity's UnityEngine.Camera: a perspective camera looking down its transform's forward axis over the
// whole screen, for turning screen points into rays and back.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The near plane is fixed at 0.3 in this stub, unlike Unity, where nearClipPlane defaults
        /// to 0.3 but can be set.
        /// </summary>
        private const float kNearClipPlane = 0.3f;

        private float mAspect = -1f;

        public float fieldOfView { get; set; } = 60f;

        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get { return mAspect > 0f ? mAspect : (float)Screen.width / Screen.height; }
            set { mAspect = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (Object found in SceneObjects.FindObjectsOfType(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio)
        {
            float halfVertical = verticalFieldOfView * Mathf.Deg2Rad / 2f;
            return 2f * (float)Math.Atan(Math.Tan(halfVertical) * aspectRatio) / Mathf.Deg2Rad;
        }

        private float TanHalfFov
        {
            get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = local.z;
            if (Math.Abs(depth) < 1e-6f)
            {
                depth = 1e-6f;
            }
            float x = 0.5f + local.x / (depth * TanHalfFov * aspect) * 0.5f;
            float y = 0.5f + local.y / (depth * TanHalfFov) * 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float depth = position.z;
            // Screen points map across the whole screen in this stub, unlike Unity, which uses the
            // camera's viewport rect.
            float x = (position.x / Screen.width * 2f - 1f) * TanHalfFov * aspect * depth;
            float y = (position.y / Screen.height * 2f - 1f) * TanHalfFov * depth;
            return transform.position + transform.rotation * new Vector3(x, y, depth);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, kNearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, kNearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}
