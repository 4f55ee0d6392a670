// Stand-in for Unity's UnityEngine.Transform: parent, children and a local pose; world values go through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private readonly List<Transform> mChildren = new List<Transform>();
        private Transform mParent;

        internal Vector3 LocalPositionValue = Vector3.zero;
        internal Quaternion LocalRotationValue = Quaternion.identity;
        internal Vector3 LocalScaleValue = Vector3.one;

        protected Transform()
        {
        }

        internal List<Transform> Children
        {
            get { return mChildren; }
        }

        internal Transform Root
        {
            get { return ReferenceEquals(mParent, null) ? this : mParent.Root; }
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Vector3 localPosition
        {
            get { return LocalPositionValue; }
            set { LocalPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return LocalRotationValue; }
            set { LocalRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return LocalScaleValue; }
            set { LocalScaleValue = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(mParent, null) ? LocalPositionValue : mParent.TransformPoint(LocalPositionValue); }
            set { LocalPositionValue = ReferenceEquals(mParent, null) ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(mParent, null) ? LocalRotationValue : mParent.rotation * LocalRotationValue; }
            set { LocalRotationValue = ReferenceEquals(mParent, null) ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        internal Vector3 LossyScale
        {
            get { return ReferenceEquals(mParent, null) ? LocalScaleValue : Vector3.Scale(mParent.LossyScale, LocalScaleValue); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = LocalPositionValue + LocalRotationValue * Vector3.Scale(LocalScaleValue, point);
            return ReferenceEquals(mParent, null) ? inParent : mParent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 inParent = ReferenceEquals(mParent, null) ? position : mParent.InverseTransformPoint(position);
            Vector3 unrotated = Quaternion.Inverse(LocalRotationValue) * (inParent - LocalPositionValue);
            return new Vector3(Divide(unrotated.x, LocalScaleValue.x), Divide(unrotated.y, LocalScaleValue.y), Divide(unrotated.z, LocalScaleValue.z));
        }

        internal Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public void Rotate(Vector3 eulers)
        {
            LocalRotationValue = LocalRotationValue * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            LocalRotationValue = LocalRotationValue * Quaternion.AngleAxis(angle, axis);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, mParent))
            {
                return;
            }
            for (Transform t = parent; !ReferenceEquals(t, null); t = t.mParent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a Transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = LossyScale;
            List<GameObject> before = SceneObjects.ActiveSubtree(gameObject);

            if (!ReferenceEquals(mParent, null))
            {
                mParent.mChildren.Remove(this);
            }
            mParent = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent.mChildren.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = ReferenceEquals(parent, null) ? Vector3.one : parent.LossyScale;
                LocalScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            SceneObjects.Reparented(before, gameObject);
        }

        internal void ReplaceWith(Transform replacement)
        {
            replacement.LocalPositionValue = LocalPositionValue;
            replacement.LocalRotationValue = LocalRotationValue;
            replacement.LocalScaleValue = LocalScaleValue;
            replacement.mParent = mParent;
            if (!ReferenceEquals(mParent, null))
            {
                mParent.mChildren[mParent.mChildren.IndexOf(this)] = replacement;
            }
            foreach (Transform child in mChildren)
            {
                child.mParent = replacement;
                replacement.mChildren.Add(child);
            }
            mChildren.Clear();
            mParent = null;
        }

        internal void AttachChild(Transform child)
        {
            child.mParent = this;
            mChildren.Add(child);
        }

        internal void DetachFromParent()
        {
            if (!ReferenceEquals(mParent, null))
            {
                mParent.mChildren.Remove(this);
                mParent = null;
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.mChildren)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetAsFirstSibling()
        {
            // This stub leaves a root Transform where it is, because roots have no sibling list
            // here. In Unity, a root moves to the front of its scene's root objects.
            if (!ReferenceEquals(mParent, null))
            {
                mParent.mChildren.Remove(this);
                mParent.mChildren.Insert(0, this);
            }
        }
    }
}
