// Stand-in for Unity's scene: the live GameObjects in creation order, the lifecycle messages and deferred destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneObjects
    {
        private static readonly List<GameObject> sAll = new List<GameObject>();
        private static readonly List<Object> sPendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> sMessageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static bool Loading;

        internal static List<GameObject> All
        {
            get { return new List<GameObject>(sAll); }
        }

        internal static void Register(GameObject gameObject)
        {
            sAll.Add(gameObject);
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject gameObject in sAll)
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in gameObject.Components)
                {
                    if (component is MonoBehaviour behaviour && behaviour.enabled && !behaviour.IsDestroyed)
                    {
                        result.Add(behaviour);
                    }
                }
            }
            return result;
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            foreach (GameObject gameObject in All)
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    yield return gameObject;
                }
                foreach (Component component in new List<Component>(gameObject.Components))
                {
                    if (type.IsInstanceOfType(component) && !component.IsDestroyed)
                    {
                        yield return component;
                    }
                }
            }
        }

        internal static List<GameObject> ActiveSubtree(GameObject root)
        {
            List<GameObject> result = new List<GameObject>();
            CollectActive(root, result);
            return result;
        }

        private static void CollectActive(GameObject gameObject, List<GameObject> result)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            result.Add(gameObject);
            foreach (Transform child in new List<Transform>(gameObject.transform.Children))
            {
                CollectActive(child.gameObject, result);
            }
        }

        internal static void Activated(List<GameObject> gameObjects)
        {
            if (Loading)
            {
                return;
            }
            foreach (GameObject gameObject in gameObjects)
            {
                foreach (Component component in new List<Component>(gameObject.Components))
                {
                    if (component is MonoBehaviour behaviour && gameObject.activeInHierarchy)
                    {
                        AwakeAndEnable(behaviour);
                    }
                }
            }
        }

        internal static void Deactivated(List<GameObject> wereActive)
        {
            foreach (GameObject gameObject in wereActive)
            {
                if (gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in new List<Component>(gameObject.Components))
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Disable(behaviour);
                        Coroutines.StopAll(behaviour);
                    }
                }
            }
        }

        internal static void Reparented(List<GameObject> before, GameObject root)
        {
            Deactivated(before);
            List<GameObject> now = ActiveSubtree(root);
            now.RemoveAll(before.Contains);
            Activated(now);
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour && component.gameObject.activeInHierarchy && !Loading)
            {
                AwakeAndEnable(behaviour);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (behaviour is MonoBehaviour mono && mono.Awoken && mono.gameObject.activeInHierarchy && !Loading)
            {
                if (mono.enabled)
                {
                    Enable(mono);
                }
                else
                {
                    Disable(mono);
                }
            }
        }

        internal static void AwakeAll()
        {
            foreach (GameObject gameObject in All)
            {
                if (gameObject.activeInHierarchy)
                {
                    Activated(new List<GameObject> { gameObject });
                }
            }
        }

        private static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour.Awoken)
            {
                behaviour.Awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                Enable(behaviour);
            }
        }

        private static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.EnableSent)
            {
                behaviour.EnableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.EnableSent)
            {
                behaviour.EnableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (!sPendingDestroy.Contains(obj))
            {
                sPendingDestroy.Add(obj);
            }
        }

        internal static void FlushDestroyed()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object obj = sPendingDestroy[0];
                sPendingDestroy.RemoveAt(0);
                if (obj.IsDestroyed)
                {
                    continue;
                }
                if (obj is GameObject gameObject)
                {
                    DestroyGameObject(gameObject);
                }
                else if (obj is Transform transform)
                {
                    // Destroying a Transform here destroys its whole GameObject. Unity refuses to
                    // destroy a Transform component, logs an error and leaves the object alone.
                    DestroyGameObject(transform.gameObject);
                }
                else if (obj is Component component)
                {
                    DestroyComponent(component);
                }
                else
                {
                    obj.IsDestroyed = true;
                }
            }
        }

        internal static void DestroyAllSceneObjects()
        {
            foreach (GameObject gameObject in All)
            {
                if (!gameObject.IsAsset && ReferenceEquals(gameObject.transform.parent, null))
                {
                    MarkForDestroy(gameObject);
                }
            }
            FlushDestroyed();
        }

        private static void DestroyGameObject(GameObject gameObject)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectAll(gameObject, subtree);
            foreach (GameObject member in subtree)
            {
                foreach (Component component in new List<Component>(member.Components))
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Disable(behaviour);
                    }
                }
            }
            foreach (GameObject member in subtree)
            {
                foreach (Component component in new List<Component>(member.Components))
                {
                    if (component is MonoBehaviour behaviour)
                    {
                        Coroutines.StopAll(behaviour);
                        if (behaviour.Awoken)
                        {
                            Send(behaviour, "OnDestroy");
                        }
                    }
                    component.IsDestroyed = true;
                }
                member.IsDestroyed = true;
                sAll.Remove(member);
            }
            gameObject.transform.DetachFromParent();
        }

        private static void CollectAll(GameObject gameObject, List<GameObject> result)
        {
            result.Add(gameObject);
            foreach (Transform child in gameObject.transform.Children)
            {
                CollectAll(child.gameObject, result);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                Disable(behaviour);
                Coroutines.StopAll(behaviour);
                if (behaviour.Awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            component.IsDestroyed = true;
            component.gameObject.Detach(component);
        }

        internal static bool HasMessage(MonoBehaviour behaviour, string message)
        {
            return FindMessage(behaviour.GetType(), message) != null;
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (sMessageCache.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            sMessageCache[(type, message)] = found;
            return found;
        }
    }
}
