// Stand-in for Unity's UnityEngine.GameObject: holds its components; the scene is the list of live objects. UI graphics,
// scroll rects and canvases get a RectTransform when added, as Unity's RequireComponent gives them.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> mComponents = new List<Component>();
        private bool mActiveSelf = true;
        private Transform mTransform;

        internal bool IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
        }

        internal GameObject(string name, bool isAsset, params Type[] components)
        {
            this.name = name;
            IsAsset = isAsset;
            Type transformType = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            mTransform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(mTransform);
            SceneObjects.Register(this);
            foreach (Type component in components)
            {
                if (!typeof(Transform).IsAssignableFrom(component))
                {
                    AddComponent(component);
                }
            }
        }

        public string tag { get; set; } = "Untagged";

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return ActiveInTree && !mTransform.Root.gameObject.IsAsset; }
        }

        private bool ActiveInTree
        {
            get
            {
                if (!mActiveSelf || IsDestroyed)
                {
                    return false;
                }
                Transform parent = mTransform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.ActiveInTree;
            }
        }

        internal IReadOnlyList<Component> Components
        {
            get { return mComponents; }
        }

        public void SetActive(bool value)
        {
            if (value == mActiveSelf || IsDestroyed)
            {
                return;
            }
            List<GameObject> before = SceneObjects.ActiveSubtree(this);
            mActiveSelf = value;
            if (value)
            {
                SceneObjects.Activated(SceneObjects.ActiveSubtree(this));
            }
            else
            {
                SceneObjects.Deactivated(before);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType.IsSubclassOf(typeof(Transform)))
            {
                throw new InvalidOperationException("A GameObject has exactly one Transform.");
            }
            if (NeedsRectTransform(componentType) && !(mTransform is RectTransform))
            {
                Transform rectTransform = (Transform)Activator.CreateInstance(typeof(RectTransform), true);
                mTransform.ReplaceWith(rectTransform);
                mComponents[0] = rectTransform;
                rectTransform.Bind(this);
                mTransform.IsDestroyed = true;
                mTransform = rectTransform;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            SceneObjects.ComponentAdded(component);
            return component;
        }

        private static bool NeedsRectTransform(Type componentType)
        {
            return typeof(Graphic).IsAssignableFrom(componentType) || typeof(ScrollRect).IsAssignableFrom(componentType)
                || typeof(Canvas).IsAssignableFrom(componentType);
        }

        internal void Attach(Component component)
        {
            component.Bind(this);
            mComponents.Add(component);
        }

        internal void Detach(Component component)
        {
            mComponents.Remove(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in mComponents)
            {
                if (component is T found && !component.IsDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component component in mComponents)
            {
                if (component is T found && !component.IsDestroyed)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in mTransform.Children)
            {
                if (!includeInactive && !child.gameObject.activeSelf)
                {
                    continue;
                }
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        // As in Unity, the search starts at this object whatever its state and leaves out the inactive children below it
        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            result.AddRange(GetComponents<T>());
            foreach (Transform child in mTransform.Children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    child.gameObject.CollectInChildren(result, includeInactive);
                }
            }
        }

        /// <summary>
        /// A name is matched whole here, while Unity also reads a name containing '/' as a path
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in SceneObjects.All)
            {
                if (gameObject.name == name && gameObject.activeInHierarchy)
                {
                    return gameObject;
                }
            }
            return null;
        }
    }
}
