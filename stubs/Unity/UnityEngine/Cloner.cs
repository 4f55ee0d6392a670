// Stand-in for Unity's Object.Instantiate: copies a GameObject hierarchy with its components. Serialized fields are
// copied (shallow), references into the copied hierarchy are pointed at the copies, UnityEvents start without listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly HashSet<string> sExcludedFields = new HashSet<string>
        {
            "mInstanceId", "mName", "IsDestroyed", "mGameObject", "mChildren", "mParent", "Awoken", "Started", "EnableSent"
        };

        internal static Object Instantiate(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null)
            {
                // Only GameObjects and components can be copied in this stub; Unity's Instantiate
                // also copies other objects, such as ScriptableObjects.
                throw new ArgumentException("Instantiate only copies GameObjects and components.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            bool wasLoading = SceneObjects.Loading;
            SceneObjects.Loading = true;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map, pairs);
                clone.name = source.name + "(Clone)";
                foreach ((Component from, Component to) in pairs)
                {
                    CopyFields(from, to, map);
                }
            }
            finally
            {
                SceneObjects.Loading = wasLoading;
            }
            if (!wasLoading)
            {
                SceneObjects.Activated(SceneObjects.ActiveSubtree(clone));
            }
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject clone = new GameObject(source.name, false, source.transform.GetType());
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            map[source] = clone;
            map[source.transform] = clone.transform;
            pairs.Add((source.transform, clone.transform));
            foreach (Component component in source.Components)
            {
                if (component is Transform || component.IsDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
                pairs.Add((component, copy));
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, map, pairs);
                clone.transform.AttachChild(childClone.transform);
            }
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly standIn = typeof(Object).Assembly;
            for (Type type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (type.Assembly == standIn)
                    {
                        if (sExcludedFields.Contains(field.Name) || field.IsInitOnly)
                        {
                            continue;
                        }
                    }
                    else if (!IsSerialized(field))
                    {
                        continue;
                    }
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface)
            {
                return false;
            }
            if (type.IsArray)
            {
                return IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(type.GetGenericArguments()[0]);
            }
            // Any struct counts as serializable in this stub, unlike Unity, which serializes a
            // user-defined struct only when it is marked Serializable.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType
                || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case UnityEventBase unityEvent:
                    // Every UnityEvent is replaced by an empty one in this stub, so listeners set
                    // up in the Inspector are lost. Unity keeps those persistent listeners on the
                    // copy and drops only the ones added at runtime.
                    return Activator.CreateInstance(unityEvent.GetType(), true);
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
                default:
                    // Instances of Serializable classes are shared between the original and the
                    // copy in this stub, unlike Unity, which gives the copy its own instance.
                    return value;
            }
        }
    }
}
