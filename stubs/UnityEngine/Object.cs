// Stand-in for Unity's engine: Object with Unity's null rules, Destroy, DontDestroyOnLoad, Instantiate and Find.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed;
            bool bn = (object)b == null || b.destroyed;
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            return (o == null || o is Object) && this == (Object)o;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// This stub queues any component for destruction, a Transform included, whereas Unity
        /// refuses to destroy a Transform and logs an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
                UnityHost.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? ((Component)target).gameObject;
            g.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)UnityHost.Clone(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (GameObject g in UnityHost.objects)
                if (g.activeInHierarchy)
                    foreach (Component c in g.parts)
                        if (c is T)
                            list.Add((T)(object)c);
            return list.ToArray();
        }
    }
}
