// Stand-in for Unity's UnityEngine.Object: destroyed objects compare equal to null, as in Unity.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextInstanceId;

        private readonly int mInstanceId = Interlocked.Increment(ref sNextInstanceId);
        private string mName = "";

        internal bool IsDestroyed;

        public virtual string name
        {
            get { return mName; }
            set { mName = value ?? ""; }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return (T)Cloner.Instantiate(original);
        }

        /// <summary>
        /// The object keeps comparing unequal to null until SceneObjects.FlushDestroyed runs,
        /// whereas Unity destroys it after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                SceneObjects.MarkForDestroy(obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object found in SceneObjects.FindObjectsOfType(typeof(T)))
            {
                return (T)found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object found in SceneObjects.FindObjectsOfType(typeof(T)))
            {
                result.Add((T)found);
            }
            return result.ToArray();
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.IsDestroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && IsDestroyed;
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
